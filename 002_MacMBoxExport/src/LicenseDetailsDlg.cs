/*
 * Displays a LicenseDetails object in a fixed-size panel built entirely in code. LoadView asks
 * BuildRows for label/value pairs, sizes the dialog from the row count, and lays each pair out as
 * a bold key and a selectable value inside a card. A Close button dismisses the controller. Values
 * come straight from the details object, except the key, which is masked, and days left, which is
 * worked out from the expiry date when the server gave none. Empty values show as "-", and seat
 * rows are left out when empty, so each seat field present adds one row.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;

namespace MacMBoxExport
{
    /// <summary>
    /// Presents the licence details fetched by LicenseDetailsService.
    /// The view is built in code rather than on a storyboard scene.
    /// </summary>
    [Register("LicenseDetailsDlg")]
    public class LicenseDetailsDlg : NSViewController
    {
        /// <summary>
        /// Layout measures are in points. DialogWidth minus two 24-point margins gives the
        /// 412-point card, and with LabelWidth at 150 the value column is 262 points wide.
        /// </summary>
        private const float DialogWidth = 460f;
        private const float RowHeight = 24f;
        private const float LabelWidth = 150f;
        private const float SideMargin = 24f;

        private readonly LicenseDetails _details;

        /// <summary>
        /// A null argument becomes an empty LicenseDetails, so every row then shows "-" and no seat
        /// rows appear.
        /// </summary>
        public LicenseDetailsDlg(LicenseDetails details)
        {
            _details = details ?? new LicenseDetails();
        }

        /// <summary>
        /// Created by the runtime from a native handle with no details to show, so the dialog lists
        /// the same empty rows.
        /// </summary>
        public LicenseDetailsDlg(IntPtr handle) : base(handle)
        {
            _details = new LicenseDetails();
        }

        public override void LoadView()
        {
            List<KeyValuePair<string, string>> rows = BuildRows();
            // Height is the rows plus padding. Six rows give 6*24+24 = 168 for the card and
            // 32+24+168+56 = 280 for the dialog; both seat rows add 48 to each.
            float contentHeight = rows.Count * RowHeight + 24f;
            float dialogHeight = 32f + 24f + contentHeight + 56f;

            NSView root = new NSView(new CGRect(0, 0, DialogWidth, dialogHeight));

            NSTextField title = MakeLabel("License Details",
                NSFont.BoldSystemFontOfSize(15), NSColor.Label);
            title.Frame = new CGRect(SideMargin, dialogHeight - 40, DialogWidth - 48, 20);
            root.AddSubview(title);

            // NSView's y axis points up, so row 0 (Email) sits at the top of the card and each
            // subsequent row steps down. Rows are absolutely positioned to keep key and value
            // aligned in two fixed columns.
            const float cardX = 24f;
            const float cardWidth = DialogWidth - 48f;
            float cardY = 56f;
            float cardHeight = contentHeight;

            NSView card = new NSView(new CGRect(cardX, cardY, cardWidth, cardHeight))
            {
                AutoresizingMask = NSViewResizingMask.NotSizable
            };
            root.AddSubview(card);

            nfloat valueWidth = card.Frame.Width - LabelWidth;
            // The first row starts 24 points below the card's top. With six rows it sits at 144
            // and the last at 24, just inside the card's bottom edge.
            float rowY = cardHeight - 24f;

            foreach (KeyValuePair<string, string> row in rows)
            {
                NSTextField key = MakeLabel(row.Key, NSFont.BoldSystemFontOfSize(12), NSColor.Label);
                key.Frame = new CGRect(0, rowY, LabelWidth, 17);
                card.AddSubview(key);

                NSTextField value = MakeLabel(string.IsNullOrEmpty(row.Value) ? "-" : row.Value,
                    NSFont.SystemFontOfSize(12), NSColor.Label);
                // Only values are selectable, so a key or email can be copied while the labels
                // cannot.
                value.Selectable = true;
                value.Frame = new CGRect(LabelWidth, rowY, valueWidth, 17);
                card.AddSubview(value);

                rowY -= RowHeight;
            }

            // Placed so its right edge lands at 436, keeping the card's 24-point margin. The
            // Return key equivalent makes Enter press it.
            NSButton ok = new NSButton(new CGRect(356, 16, 80, 32))
            {
                Title = "Close",
                BezelStyle = NSBezelStyle.RegularSquare,
                KeyEquivalent = "\r"
            };

            ok.SetButtonType(NSButtonType.MomentaryPushIn);
            ok.Activated += delegate
            {
                // The handler refers to the dialog itself, so closing needs no stored reference to
                // whoever presented it.
                DismissViewController(this);
            };
            root.AddSubview(ok);

            View = root;
        }

        private List<KeyValuePair<string, string>> BuildRows()
        {
            List<KeyValuePair<string, string>> rows = new List<KeyValuePair<string, string>>();

            rows.Add(new KeyValuePair<string, string>("Email", _details.Email));
            // Only the masked form of the key is ever put on screen.
            rows.Add(new KeyValuePair<string, string>("License Key", _details.MaskedLicenseKey()));
            rows.Add(new KeyValuePair<string, string>("Activation Date", _details.ActivationDate));
            rows.Add(new KeyValuePair<string, string>("Expiry Date", _details.ExpiryDate));
            // Uses the reported figure when present, otherwise counts down from ExpiryDate. An
            // unparseable date gives an empty value, which is shown as "-".
            rows.Add(new KeyValuePair<string, string>("Days Left", _details.ResolvedDaysLeft()));
            rows.Add(new KeyValuePair<string, string>("Status", _details.Status));

            // Seats are only shown when the server actually supplied them.
            if (!string.IsNullOrEmpty(_details.TotalSeats))
            {
                rows.Add(new KeyValuePair<string, string>("Total License Seats", _details.TotalSeats));
            }

            if (!string.IsNullOrEmpty(_details.AvailableSeats))
            {
                rows.Add(new KeyValuePair<string, string>("Available Seats", _details.AvailableSeats));
            }

            return rows;
        }

        private static NSTextField MakeLabel(string text, NSFont font, NSColor color)
        {
            NSTextField field = new NSTextField();
            field.StringValue = text ?? string.Empty;
            field.Editable = false;
            field.Selectable = false;
            field.Bordered = false;
            field.DrawsBackground = false;
            field.Font = font;
            field.TextColor = color;
            field.Alignment = NSTextAlignment.Left;
            // Long values are cut with an ellipsis at the end rather than wrapping, since each row
            // is only 17 points high.
            field.Cell.LineBreakMode = NSLineBreakMode.TruncatingTail;
            return field;
        }
    }
}
