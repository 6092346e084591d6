/*
 * Runs a licence activation dialog that checks an email and licence key, then passes them to an
 * external helper program, either online or through an offline exchange of a request code and an
 * activation code. Apply strips whitespace from both fields and stores them in shared ConstantsDll
 * globals. In online mode it runs the helper and then activates through Class1. In offline mode it
 * asks the helper for a request code and shows it in a panel. That panel is built once when the
 * view appears, stays hidden, and is shown when the window grows to make room for it. A static
 * check lets other code ask the helper whether a stored offline licence is still valid.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using AppKit;
using CoreGraphics;
using Foundation;

using MacMBoxExport;



namespace MacMBoxExport
{
    [Register("ActivateLicDlg")]
    public class ActivateLicDlg : NSViewController
    {
        /// <summary>
        /// Backing field for Presentor, which OKButtonClick dismisses through, so it must be set
        /// before OK is pressed.
        /// </summary>
        NSViewController _presentor;
		/// <summary>
		/// Created in ViewWillAppear and used by the online path of Apply. The offline paths use
		/// Constants.class1Obj instead, creating it when needed.
		/// </summary>
		Class1 class1Obj = null;
		string strConfigBasePath = null;
		string CONFIGFILEPATH;
		string CONFIGFILENAMEWITHPATH;

		/// <summary>
		/// Raised only after a licence has been activated and saved, just before the dialog
		/// dismisses itself.
		/// </summary>
		public EventHandler HideActButton;

		NSButton _onlineRadio;
		NSButton _offlineRadio;
		NSView _offlinePanel;
		NSTextView _requestView;
		NSTextView _codeView;
		NSScrollView _requestScroll;
		NSScrollView _codeScroll;
		NSButton _copyButton;
		NSButton _helpButton;
		NSButton _installButton;
		NSTextField _stepOneLabel;
		NSTextField _stepTwoLabel;

		/// <summary>
		/// Lets BuildOfflineUi run once, even though ViewWillAppear can fire each time the view
		/// appears.
		/// </summary>
		bool _offlineUiBuilt;
		/// <summary>
		/// GrowWindow sets this and ShrinkWindow clears it; ActivationModeChanged checks it so each
		/// mode switch resizes the window only once.
		/// </summary>
		bool _windowGrown;
		/// <summary>
		/// Height GrowWindow added, and how far it pushed the window origin back up to stay on
		/// screen. ShrinkWindow needs both to restore the frame.
		/// </summary>
		nfloat _grownBy;
		nfloat _shiftedUpBy;

		/// <summary>
		/// Both PanelHeight and PlacePanelInFreeBand check this flag, so the panel's height and its
		/// layout stay in step.
		/// </summary>
		const bool ShowInstallSection = true;

		/// <summary>
		/// Heights and widths in points, shared by panel sizing and layout.
		/// </summary>
		const int RequestBoxHeight = 80;
		const int InstallBoxHeight = 100;
		const int LabelHeight = 17;
		const int ButtonHeight = 33;
		const int ButtonWidth = 69;
		const string RequestPlaceholder = "The request code will appear here when you press Apply.";

        public NSViewController Presentor
        {
            get { return _presentor; }
            set { _presentor = value; }
        }

        #region Constructors

        // Called when created from unmanaged code
        public ActivateLicDlg(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// When iBKModeG is 2 the product label is drawn white; SetRequestArea uses the same value
		/// for its text colour. Any failure here is ignored.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			try
			{
				if (ConstantsDll.iBKModeG == 2)
				{
					ProdNameLabelText.TextColor = NSColor.White;
				}
			}
			catch 
			{
			}
		}

        #endregion

		/// <summary>
		/// Order matters here: the window must exist to hide its zoom button, and BuildOfflineUi
		/// needs the nib outlets in place. A failed Class1 construction is logged, and the outer
		/// catch logs any later failure.
		/// </summary>
		public override void ViewWillAppear ()
		{
			base.ViewWillAppear ();
			try {
				ProdNameLabelText.StringValue = ConstantsDll.PRODUCTNAMEFORIMAGE1;
                AppKit.NSButton button = View.Window.StandardWindowButton(NSWindowButton.ZoomButton);
				button.Hidden = true;
				BuildOfflineUi();
				try{
					class1Obj=new Class1();
				}
				catch(Exception ex){
					//Exceptional scenario
					string strException = String.Format("{0} exception caught", ex);
					LogDll.WriteErrorLog(" "+ strException + " in VC.VWA04512");
				}
				class1Obj.ReadEntryFromConfigFile ();
			}
			catch (Exception exc) {
				//Exceptional scenario
				string strException = String.Format("{0} exception caught", exc);
				Log.WriteErrorLog (" " + strException + " in ALD.VWA01");
			
			}
		}
			
		/// <summary>
		/// Does nothing when nobody has subscribed.
		/// </summary>
		internal void RaiseHideActButton ()
		{
			if (HideActButton != null)
				HideActButton (this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns true only when the helper file at ConstantsDll.efl exists. Otherwise it logs,
		/// shows a blocking warning and returns false; an exception also ends in false.
		/// </summary>
		internal static bool LicenceHelperAvailable ()
		{
			try
			{
				if (File.Exists (ConstantsDll.efl))
					return true;

				Log.WriteErrorLog (" licence helper not found at " + ConstantsDll.efl);
				new NSAlert {
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed (NSImageName.Caution),
					MessageText = Constants.MSAPP_MISSING_TITLE,
					InformativeText = Constants.MSAPP_MISSING_MSG
				}.RunModal ();
			}
			catch (Exception ex)
			{
				Log.WriteErrorLog (" " + ex + " in ActivateLicDlg.LicenceHelperAvailable");
			}

			return false;
		}

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // Seeds the preferred size from the nib frame; GrowWindow and ShrinkWindow then add
            // and subtract from it.
            PreferredContentSize = View.Frame.Size;
        }
        #region Offline activation UI

        /// <summary>
        /// With the install section shown: 80 + 17*2 + 33 + 1 = 148, plus 100 + 33 + 17 + 15 = 165,
        /// so 313 points.
        /// </summary>
        static int PanelHeight
		{
			get
			{
				int height = RequestBoxHeight + LabelHeight * 2 + ButtonHeight + 1;
				if (ShowInstallSection)
					height += InstallBoxHeight + ButtonHeight + LabelHeight + 15;
				return height;
			}
		}

		internal bool OfflineSelected
		{
			// False until BuildOfflineUi has created the radios, so Apply falls back to the online
			// path before that.
			get { return _offlineRadio != null && _offlineRadio.State == NSCellStateValue.On; }
		}


		/// <summary>
		/// Adds the two mode radios 25 points above the top edge of the email field, in that
		/// field's superview, then builds the hidden panel, sets autoresizing for growth and fixes
		/// the window size.
		/// </summary>
		internal void BuildOfflineUi()
		{
			if (_offlineUiBuilt)
				return;
			// Set before the work begins, so a build that throws part way is not retried.
			_offlineUiBuilt = true;

			try
			{
				// Falls back to the root view when the email outlet is not connected.
				NSView box = EmailText != null ? EmailText.Superview : View;
				if (box == null)
					return;

				nfloat left = 18;
				nfloat top = (nfloat)(EmailText.Frame.Y + EmailText.Frame.Height + 25);

				_onlineRadio = MakeRadio("Online activation", new CGRect(left, top, 150, 18));
				_offlineRadio = MakeRadio("Offline activation", new CGRect(left + 160, top, 160, 18));
				// Online is the default mode, so the panel stays hidden until the user picks
				// offline.
				_onlineRadio.State = NSCellStateValue.On;
				box.AddSubview(_onlineRadio);
				box.AddSubview(_offlineRadio);

				BuildOfflinePanel();
				PinControlsForGrowth();
				LockWindowSize();
			}
			catch (Exception ex)
			{
				Log.WriteErrorLog(string.Format("{0} exception caught in ActivateLicDlg.BuildOfflineUi", ex));
			}
		}

		/// <summary>
		/// Removes only the Resizable style, so the window size changes only through GrowWindow and
		/// ShrinkWindow.
		/// </summary>
		void LockWindowSize()
		{
			try
			{
				NSWindow window = View.Window;
				if (window == null)
					return;

				window.StyleMask &= ~NSWindowStyle.Resizable;
			}
			catch (Exception ex)
			{
				Log.WriteErrorLog(string.Format("{0} exception caught in ActivateLicDlg.LockWindowSize", ex));
			}
		}

		/// <summary>
		/// For each direct subview except the panel, clears the vertical autoresizing flags and
		/// sets one again. Views whose top edge is at or below y 20 keep their distance from the
		/// bottom; all others keep their distance from the top. Example: a button at y 0 with
		/// height 20 stays at the bottom, while a field at y 200 moves up as the view grows, which
		/// opens a free band in between.
		/// </summary>
		void PinControlsForGrowth()
		{
			try
			{
				foreach (NSView v in View.Subviews)
				{
					if (v == _offlinePanel)
						continue;

					NSViewResizingMask mask = v.AutoresizingMask & ~(NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin);
					bool isLow = v.Frame.Y + v.Frame.Height <= 20;
					mask |= isLow ? NSViewResizingMask.MaxYMargin : NSViewResizingMask.MinYMargin;
					v.AutoresizingMask = mask;
				}
			}
			catch (Exception ex)
			{
				Log.WriteErrorLog(string.Format("{0} exception caught in ActivateLicDlg.PinControlsForGrowth", ex));
			}
		}

		/// <summary>
		/// Every radio calls ActivationModeChanged, so any click re-checks which mode is on.
		/// </summary>
		NSButton MakeRadio(string title, CGRect frame)
		{
			NSButton b = new NSButton(frame) { Title = title };
			b.AutoresizingMask = NSViewResizingMask.NotSizable;
			b.SetButtonType(NSButtonType.Radio);
			b.Activated += (s, e) => ActivationModeChanged();
			return b;
		}

		/// <summary>
		/// The panel starts hidden with a placeholder frame; PlacePanelInFreeBand gives it and its
		/// children real frames the first time the window grows.
		/// </summary>
		void BuildOfflinePanel()
		{
			_offlinePanel = new NSView(new CGRect(0, 0, 10, 10))
			{
				Hidden = true,
				AutoresizingMask = NSViewResizingMask.NotSizable
			};

			_stepOneLabel = MakeLabel("1. Use this request code to get activation code:");
			_helpButton = MakeHelpButton();
			_requestView = MakeTextView(false, RequestBoxHeight);
			_copyButton = MakeButton("Copy", CopyRequestClicked);


			_stepTwoLabel = MakeLabel("2. Paste the activation code you received:");
			_codeView = MakeTextView(true, InstallBoxHeight);


			_installButton = MakeButton("Activate", InstallClicked);


			// The text views sit inside scroll views, and only the scroll views are added to the
			// panel, so long codes scroll vertically.
			_requestScroll = WrapInScroll(_requestView, RequestBoxHeight);
			_codeScroll = WrapInScroll(_codeView, InstallBoxHeight);


			_offlinePanel.AddSubview(_stepOneLabel);
			_offlinePanel.AddSubview(_helpButton);
			_offlinePanel.AddSubview(_requestScroll);
			_offlinePanel.AddSubview(_copyButton);


			_offlinePanel.AddSubview(_stepTwoLabel);
			_offlinePanel.AddSubview(_codeScroll);
			_offlinePanel.AddSubview(_installButton);

			// The request area starts greyed out with the placeholder text and the Copy button
			// disabled, until a request code is produced.
			SetRequestArea(false, RequestPlaceholder);

			View.AddSubview(_offlinePanel);
		}

		NSTextField MakeLabel(string text)
		{
			NSTextField l = new NSTextField(new CGRect(0, 0, 380, LabelHeight));
			l.StringValue = text;
			l.Editable = false;
			l.Bordered = false;
			l.Selectable = false;
			l.DrawsBackground = false;
			l.Font = NSFont.SystemFontOfSize(13);
			l.TextColor = NSColor.Label;
			l.AutoresizingMask = NSViewResizingMask.NotSizable;
			return l;
		}

		/// <summary>
		/// Uses a fixed-pitch font so codes are easy to read and compare; the 380 width is replaced
		/// during layout.
		/// </summary>
		NSTextView MakeTextView(bool editable, int height = 46)
		{
			NSTextView t = new NSTextView(new CGRect(0, 0, 380, height));
			t.Editable = editable;
			t.Selectable = true;
			t.Font = NSFont.UserFixedPitchFontOfSize(10);
			t.HorizontallyResizable = false;
			return t;
		}

		NSScrollView WrapInScroll(NSTextView tv, int height = 46)
		{
			NSScrollView scroll = new NSScrollView(new CGRect(0, 0, 380, height));
			scroll.HasVerticalScroller = true;
			scroll.HasHorizontalScroller = false;
			scroll.BorderType = NSBorderType.BezelBorder;
			scroll.DocumentView = tv;
			scroll.AutoresizingMask = NSViewResizingMask.NotSizable;
			return scroll;
		}

		NSButton MakeHelpButton()
		{//Help button
			NSButton b = new NSButton(new CGRect(0, 0, 22, 22))
			{
				Title = "?",
				BezelStyle = NSBezelStyle.Circular
			};
			b.AutoresizingMask = NSViewResizingMask.NotSizable;
			b.ToolTip = "How offline activation works";
			b.SetButtonType(NSButtonType.MomentaryPushIn);
			ApplyRedHelpGlyph(b);
			b.Activated += (s, e) => HelpClicked();
			return b;
		}

		/// <summary>
		/// Replaces the button title with an attributed copy coloured red over its full length. It
		/// returns early when the title is empty, and logs any failure.
		/// </summary>
		void ApplyRedHelpGlyph(NSButton button)
		{
			try
			{
				button.Alignment = NSTextAlignment.Center;
				button.Font = NSFont.BoldSystemFontOfSize(13);

				var glyph = button.Cell.Title;
				if (string.IsNullOrEmpty(glyph))
					return;

				var styled = new Foundation.NSMutableAttributedString(glyph);
				styled.AddAttribute(AppKit.NSStringAttributeKey.ForegroundColor, NSColor.Red,
					new NSRange(0, glyph.Length));
				button.Cell.AttributedTitle = styled;
			}
			catch (Exception ex)
			{
				Log.WriteErrorLog(string.Format("{0} exception caught in ActivateLicDlg.ApplyRedHelpGlyph", ex));
			}
		}

		/// <summary>
		/// Shows the offline steps in a blocking informational alert.
		/// </summary>
		void HelpClicked()
		{
			try
			{
				Warn("How offline activation works", "If online activation is not working or this computer has no internet connection, product cannot be activated.\n\n 1. Fill the required details and press \"Apply\" button. A activation request code appears below.\n2. Open activation page using url \"https://activation.example/BRServicePhp/offline.php\" on any computer, phone or tablet that has internet. \n 3. Paste the request code there and click \"Generate activation code\" button.\n4. You will receive an activation code. Bring the activation code to this computer and paste it.\n5. Click on \"Activate\" button to finish activating.\n\nThe request code is only valid for this computer, and only for a few days. If it stops working, press Apply again to get a new one.", NSAlertStyle.Informational);
			}
			catch (Exception ex)
			{
				Log.WriteErrorLog(string.Format("{0} exception caught in ActivateLicDlg.HelpClicked", ex));
			}
		}

		/// <summary>
		/// Wraps the given action as the button's Activated handler; frames are set later, in
		/// PlacePanelInFreeBand.
		/// </summary>
		NSButton MakeButton(string title, Action handler)
		{
			NSButton b = new NSButton(new CGRect(0, 0, ButtonWidth, ButtonHeight))
			{
				Title = title,
				BezelStyle = NSBezelStyle.RegularSquare
			};
			b.AutoresizingMask = NSViewResizingMask.NotSizable;
			b.SetButtonType(NSButtonType.MomentaryPushIn);
			b.Activated += (s, e) => handler();
			return b;
		}

		/// <summary>
		/// Grows the window only when switching to offline and shrinks it only when switching back,
		/// so repeated clicks on the same radio don't resize twice. Panel visibility always follows
		/// the radio.
		/// </summary>
		void ActivationModeChanged()
		{
			try
			{
				bool offline = OfflineSelected;
				if (offline && !_windowGrown)
					GrowWindow();
				else if (!offline && _windowGrown)
					ShrinkWindow();

				if (_offlinePanel != null)
					_offlinePanel.Hidden = !offline;
			}
			catch (Exception ex)
			{
				Log.WriteErrorLog(string.Format("{0} exception caught in ActivateLicDlg.ActivationModeChanged", ex));
			}
		}

		/// <summary>
		/// AppKit frames start at the bottom-left corner, so lowering the origin by the added
		/// height keeps the top edge in place. The new origin is clamped to the screen's visible
		/// frame. Example: grow = 313 + 16 = 329; a frame at y 100 with height 400 on a visible
		/// frame from 25 to 900 gives newY = -229, which is clamped to 25; the top check 25 + 729 ≤
		/// 900 passes.
		/// </summary>
		void GrowWindow()
		{
			NSWindow window = View.Window;
			if (window == null)
				return;

			nfloat grow = PanelHeight + 16;
			CGRect f = window.Frame;
			nfloat newY = f.Y - grow;

			NSScreen screen = window.Screen ?? NSScreen.MainScreen;
			if (screen != null)
			{
				CGRect vis = screen.VisibleFrame;
				if (newY < vis.Y)
					newY = vis.Y;
				nfloat top = vis.Y + vis.Height;
				if (newY + f.Height + grow > top)
					newY = NMath.Max(vis.Y, top - (f.Height + grow));
			}

			// Records how far the clamp moved the origin. In the example, 25 - (-229) = 254.
			_shiftedUpBy = newY - (f.Y - grow);

			CGRect grown = new CGRect(f.X, newY, f.Width, f.Height + grow);

			// The preferred size is updated as well as the frame, so the controller's size matches
			// the larger window.
			PreferredContentSize = new CGSize(View.Frame.Width, View.Frame.Height + grow);
			window.SetFrame(grown, true, false);
			_grownBy = grow;
			_windowGrown = true;

			// Runs after SetFrame, so View.Frame already has the new height when the free band is
			// measured. The panel is placed again on every grow.
			PlacePanelInFreeBand();
		}
		/// <summary>
		/// Reverses GrowWindow using the stored amounts. Continuing the example, the grown frame at
		/// y 25 with height 729 returns to y 25 + 329 - 254 = 100 and height 400.
		/// </summary>
		void ShrinkWindow()
		{
			NSWindow window = View.Window;
			if (window == null)
				return;

			CGRect f = window.Frame;
			CGRect small = new CGRect(f.X, f.Y + _grownBy - _shiftedUpBy, f.Width, f.Height - _grownBy);

			PreferredContentSize = new CGSize(View.Frame.Width, View.Frame.Height - _grownBy);
			window.SetFrame(small, true, false);
			_windowGrown = false;
			_shiftedUpBy = 0;
		}

		/// <summary>
		/// Places the panel in the largest vertical gap between visible controls, then lays out its
		/// children from the top down.
		/// </summary>
		void PlacePanelInFreeBand()
		{
			nfloat viewH = View.Frame.Height;

			// Collects the frames of visible, non-empty subviews and sorts them by bottom edge.
			var rows = new System.Collections.Generic.List<CGRect>();
			foreach (NSView v in View.Subviews)
			{
				if (v == _offlinePanel || v.Hidden)
					continue;
				CGRect f = v.Frame;
				if (f.Height > 0 && f.Width > 0)
					rows.Add(f);
			}
			rows.Sort((a, b) => a.Y.CompareTo(b.Y));

			// Merges frames that overlap vertically into bands. Example: rows from 10 to 30 and
			// from 25 to 45 become one band from 10 to 45, and a row starting at 60 begins a new
			// band.
			var bands = new System.Collections.Generic.List<CGRect>();
			foreach (CGRect r in rows)
			{
				if (bands.Count > 0)
				{
					CGRect last = bands[bands.Count - 1];
					if (r.Y <= last.Y + last.Height)
					{
						nfloat top = NMath.Max(last.Y + last.Height, r.Y + r.Height);
						bands[bands.Count - 1] = new CGRect(0, last.Y, 1, top - last.Y);
						continue;
					}
				}
				bands.Add(new CGRect(0, r.Y, 1, r.Height));
			}

			// The cursor tracks the highest top edge seen so far, and each gap below a band is
			// compared with the best gap found. Example: bands from 10 to 45 and from 60 to 80 in
			// a 400-point view give gaps of 10, 15 and a tail of 320, so gapY becomes 80.
			nfloat gapY = 8, gapH = 0, cursor = 0;
			foreach (CGRect band in bands)
			{
				nfloat space = band.Y - cursor;
				if (space > gapH)
				{
					gapH = space;
					gapY = cursor;
				}
				cursor = NMath.Max(cursor, band.Y + band.Height);
			}
			nfloat tailSpace = viewH - cursor;
			if (tailSpace > gapH)
			{
				gapH = tailSpace;
				gapY = cursor;
			}

			nfloat margin = 27;
			nfloat width = View.Frame.Width - margin * 2;

			// When the gap is big enough, the panel is centred in it: 80 + (320 - 313) / 2 = 83.5.
			// When it is too small, the panel sits at the bottom of the gap and the shortfall is
			// logged.
			if (gapH >= PanelHeight)
			{
				gapY = gapY + (gapH - PanelHeight) / 2;
			}
			else
			{
				Log.WriteErrorLog(string.Format("ActivateLicDlg: largest free band is only {0}pt, panel needs {1}pt (view height {2})", gapH, PanelHeight, viewH));
			}

			CGRect frame = new CGRect(margin, gapY, width, PanelHeight);
			_offlinePanel.Frame = frame;

			// yy starts at the panel's top and moves down by each row plus its spacing: 313 → 292
			// for the first label, 208 for the request box, 171 for Copy, 147 for the second
			// label, 43 for the code box and 6 for Activate.
			nfloat yy = PanelHeight;
			yy -= LabelHeight + 4;
			_stepOneLabel.Frame = new CGRect(0, yy, width - 26, LabelHeight);
			_helpButton.Frame = new CGRect(width - 22, yy - 1, 22, 22);

			yy -= RequestBoxHeight + 4;
			_requestScroll.Frame = new CGRect(0, yy, width, RequestBoxHeight);

			yy -= ButtonHeight + 4;
			_copyButton.Frame = new CGRect(width - ButtonWidth, yy, ButtonWidth, ButtonHeight);

			yy -= LabelHeight + 7;
			_stepTwoLabel.Frame = new CGRect(0, yy, width, LabelHeight);

			if (ShowInstallSection)
			{
				yy -= InstallBoxHeight + 4;
				_codeScroll.Frame = new CGRect(0, yy, width, InstallBoxHeight);

				yy -= ButtonHeight + 4;
				_installButton.Frame = new CGRect(width - ButtonWidth, yy, ButtonWidth, ButtonHeight);
			}
		}

		/// <summary>
		/// Disabled means grey text that can't be selected and a disabled Copy button, so a
		/// placeholder or stale text can't be copied. A null text becomes empty.
		/// </summary>
		void SetRequestArea(bool enabled, string text)
		{
			if (_requestView == null)
				return;

			_requestView.Value = text ?? string.Empty;
			_requestView.Selectable = enabled;
			_requestView.TextColor = enabled ? (ConstantsDll.iBKModeG == 2 ? NSColor.White : NSColor.Black) : NSColor.DisabledControlText;
			if (_copyButton != null)
				_copyButton.Enabled = enabled;
		}

		/// <summary>
		/// Returns 1 when the stored key matches neither hash of the stored email, and the caller
		/// shows that error. It returns 0 after showing a request code, and 2 after showing a
		/// helper failure itself. It reads the globals that Apply has just set.
		/// </summary>
		internal int RunOfflineRequest()
		{
			string prodName = ConstantsDll.PRODUCTNAMELIC; ;
			if (Constants.class1Obj == null)
				Constants.class1Obj = new Class1();

			string strLic = ConstantsDll.strLicG.ToUpper();
			if (Constants.class1Obj.GetEncryptedEmail(ConstantsDll.strEmailG, ConstantsDll.HASHCODE1) == strLic)
				prodName = ConstantsDll.PRODUCTNAMELIC;
			else if (Constants.class1Obj.GetEncryptedEmail(ConstantsDll.strEmailG, ConstantsDll.HASHCODE2) == strLic)
				prodName = ConstantsDll.PRODUCTNAMELIC;
			else
				return 1;

			string code;
			// Mode 5 of the helper prints the request code on standard output; success needs both
			// exit code 0 and some non-blank output.
			int exit = RunMsapp("5 " + Quote(ConstantsDll.strEmailG) + " " + Quote(ConstantsDll.strLicG) + " " + Quote(prodName), out code);
			if (exit == 0 && !string.IsNullOrWhiteSpace(code))
			{
				SetRequestArea(true, code.Trim());
				Warn("Request code generated", "Copy the request code and open the activation page on a computer with internet access. Paste the activation code you receive into step 2.", NSAlertStyle.Informational);
				return 0;
			}

			string text;
			// Any unlisted exit code, including -1 when the helper could not run, falls through to
			// the generic message.
			switch (exit)
			{
				case 2: text = ConstantsDll.TENTHREEEIGHTTWO; break;
				case 3: text = ConstantsDll.TENTHREEEIGHTTHREE; break;
				case 5: text = ConstantsDll.TENTHREEEIGHTFIVE; break;
				case 32: text = "This computer could not be identified, so it cannot be activated offline. Please contact support."; break;
				default: text = ConstantsDll.TENTHREEEIGHTONE; break;
			}
			SetRequestArea(false, RequestPlaceholder);
			Warn("Could not create the request code", text, NSAlertStyle.Warning);
			return 2;
		}

		/// <summary>
		/// Checks for the helper, re-reads the fields, strips every whitespace character from the
		/// pasted code so a wrapped code still works, and runs helper mode 6. On exit 0 it picks
		/// the product value by which hash matches the key (2 or 3) and saves the licence through
		/// ActivateLic with last argument 1; the online path passes 0 there.
		/// </summary>
		void InstallClicked()
		{
			try
			{
				if (!LicenceHelperAvailable ())
					return;

				string email;
				string licKey;
				string prodName = ConstantsDll.PRODUCTNAMEDIR;
				// ReadAndValidateInputs sets the out name to null, so prodName gets its value
				// afterwards.
				if (!ReadAndValidateInputs(out email, out licKey, out prodName))
					return;

				//Use till all products are merged using PRODUCTNAMELIC
				prodName = ConstantsDll.PRODUCTNAMELIC + "," + ConstantsDll.PRODUCTNAMEDIR;

				if (Constants.class1Obj == null)
					Constants.class1Obj = new Class1();

				string code = (_codeView.Value ?? string.Empty).Trim();
				code = Regex.Replace(code, @"\s+", "");
				if (code.Length == 0)
				{
					Warn("Activation code is missing", "Paste the activation code you received into step 2.", NSAlertStyle.Warning);
					return;
				}

				string install;
				int exit = RunMsapp("6 " + Quote(email) + " " + Quote(licKey) + " " + Quote(prodName) + " " + Quote(code), out install);

				// The helper's output is stored whatever the exit code was.
				ConstantsDll.NINE25 = (install ?? string.Empty).Trim();

				if (exit == 0)
				{
					int prod;
					if (Constants.class1Obj.GetEncryptedEmail(email, ConstantsDll.HASHCODE1) == licKey)
						prod = 2;
					else if (Constants.class1Obj.GetEncryptedEmail(email, ConstantsDll.HASHCODE2) == licKey)
						prod = 3;
					else
					{
						Warn("Activation failed", ConstantsDll.TENTHREEEIGHT, NSAlertStyle.Warning);
						return;
					}

					if (Constants.class1Obj.ActivateLic(prod, email, licKey, 1))
					{
						Warn(ConstantsDll.TENTHREESEVEN, ConstantsDll.TENTHREESIX, NSAlertStyle.Informational);
						RaiseHideActButton();
						// Records the product value, "2" or "3", in the shared global before the
						// dialog closes.
						ConstantsDll.strProdTypeG = prod.ToString();
						DismissViewController(this);
					}
					else
						Warn("Activation failed", "The activation code was accepted but the licence could not be saved.", NSAlertStyle.Warning);
					return;
				}

				Warn("Activation failed", DescribeInstallFailure(exit), NSAlertStyle.Warning);
			}
			catch (Exception ex)
			{
				Log.WriteErrorLog(string.Format("{0} exception caught in ActivateLicDlg.InstallClicked", ex));
				Warn("Activation failed", ConstantsDll.TENTHREEEIGHTONE, NSAlertStyle.Warning);
			}
		}

		/// <summary>
		/// Maps helper mode 6 exit codes to messages; anything else, including -1, gets the generic
		/// text.
		/// </summary>
		static string DescribeInstallFailure(int code)
		{
			switch (code)
			{
				case 42:
					return "The activation code is missing.";
				case 51:
					return "The activation code is incomplete. Copy the whole code, with nothing missing.";
				case 52:
					return "That activation code is not valid. Please generate a new request code and try again.";
				case 53:
					return "That activation code belongs to a different computer.";
				case 54:
					return "This licence has expired.";
				case 55:
					return "The system clock appears to be wrong. Please correct the date and time, then try again.";
				case 56:
					return "This computer could not be identified. Please contact support.";
				case 57:
					return "This activation code was issued for a different version of the product. Please contact support.";
				default:
					return ConstantsDll.TENTHREEEIGHTONE;
			}
		}

		/// <summary>
		/// Removes all whitespace and upper-cases the key so it compares equal to GetEncryptedEmail
		/// results. It warns and returns false on the first empty field, email first.
		/// </summary>
		bool ReadAndValidateInputs(out string email, out string licKey, out string productName)
		{
			email = Regex.Replace(EmailText.StringValue ?? string.Empty, @"\s+", "");
			email = email.Trim();

			licKey = Regex.Replace(LicText.StringValue ?? string.Empty, @"\s+", "").ToUpper();
			licKey = licKey.Trim();

			productName = null;

			if (email.Length == 0)
			{
				Warn("Email id is missing. Please enter Email id.", null, NSAlertStyle.Warning);
				return false;
			}
			if (licKey.Length == 0)
			{
				Warn("License key is missing. Please enter License key.", null, NSAlertStyle.Warning);
				return false;
			}

			return true;
		}

		internal enum OfflineLicenceState
		{
			Valid,
			NotOffline,
			Invalid
		}

		/// <summary>
		/// Checks the email and key that Apply stored in ConstantsDll.
		/// </summary>
		internal static OfflineLicenceState VerifyOfflineLicence(out string message)
		{
			message = null;
			return VerifyOfflineLicence(ConstantsDll.strEmailG, ConstantsDll.strLicG, out message);
		}

		/// <summary>
		/// Runs helper mode 7 and sorts the result into three states. Exit 0 means Valid. Exit 8,
		/// or -1 when the helper failed to run, means NotOffline. Any other code gives Invalid,
		/// with a message that is also logged. It is static, so callers need no open dialog.
		/// </summary>
		internal static OfflineLicenceState VerifyOfflineLicence(string email, string licKey, out string message)
		{
			message = null;

			string install;
			string prodName = ConstantsDll.PRODUCTNAMELIC + "," + ConstantsDll.PRODUCTNAMEDIR;
			int exit = RunMsappStatic("7 " + Quote(email) + " " + Quote(licKey) + " " + Quote(prodName), out install);

			if (exit == 0)
				return OfflineLicenceState.Valid;

			if (exit == 8 || exit == -1)
				return OfflineLicenceState.NotOffline;

			message = DescribeVerifyFailure(exit);
			Log.WriteErrorLog("offline licence check failed (" + exit + "): " + message);
			return OfflineLicenceState.Invalid;
		}

		/// <summary>
		/// Same mapping as DescribeInstallFailure, with wording for a stored licence and two extra
		/// codes, 58 and 59.
		/// </summary>
		static string DescribeVerifyFailure(int code)
		{
			switch (code)
			{
				case 51:
					return "The stored licence file is damaged. Please activate again.";
				case 52:
					return "The stored licence is not valid. Please activate again.";
				case 53:
					return "This licence was activated on a different computer. Please activate this computer.";
				case 54:
					return "Your licence has expired.";
				case 55:
					return "Your system clock appears to be wrong. Please correct the date and time, then start the application again.";
				case 56:
					return "This computer could not be identified. Please contact support.";
				case 57:
					return "The stored licence was issued for a different version of the product. Please contact support.";
				case 58:
					return "The stored licence is for a different email address or licence key. Please activate again.";
				case 59:
					return "The stored licence is for a different edition of the product. Please contact support.";
				default:
					return ConstantsDll.TENTHREEEIGHTONE;
			}
		}

		/// <summary>
		/// Runs the helper synchronously and reads all of standard output before WaitForExit, so
		/// the child can't block on a full pipe. It returns -1 when the process doesn't start or
		/// anything throws.
		/// </summary>
		static int RunMsappStatic(string arguments, out string output)
		{
			output = string.Empty;
			try
			{
				ProcessStartInfo info = new ProcessStartInfo
				{
					FileName = ConstantsDll.efl,
					Arguments = arguments,
					UseShellExecute = false,
					RedirectStandardOutput = true,
					CreateNoWindow = true,
					WindowStyle = ProcessWindowStyle.Hidden
				};

				using (Process p = Process.Start(info))
				{
					if (p == null)
					{
						Log.WriteErrorLog("ActivateLicDlg: msapp did not start (offline verify)");
						return -1;
					}

					output = p.StandardOutput.ReadToEnd();
					p.WaitForExit();
					return p.ExitCode;
				}
			}
			catch (Exception ex)
			{
				Log.WriteErrorLog(string.Format("{0} exception caught in ActivateLicDlg.RunMsappStatic", ex));
				return -1;
			}
		}

		/// <summary>
		/// Instance form with the same contract as RunMsappStatic; only the log text differs.
		/// </summary>
		int RunMsapp(string arguments, out string output)
		{
			output = string.Empty;
			try
			{
				ProcessStartInfo info = new ProcessStartInfo
				{
					FileName = ConstantsDll.efl,
					Arguments = arguments,
					UseShellExecute = false,
					RedirectStandardOutput = true,
					CreateNoWindow = true,
					WindowStyle = ProcessWindowStyle.Hidden
				};

				using (Process p = Process.Start(info))
				{
					if (p == null)
					{
						Log.WriteErrorLog("ActivateLicDlg: msapp did not start");
						return -1;
					}

					output = p.StandardOutput.ReadToEnd();
					p.WaitForExit();
					return p.ExitCode;
				}
			}
			catch (Exception ex)
			{
				Log.WriteErrorLog(string.Format("{0} exception caught in ActivateLicDlg.RunMsapp", ex));
				return -1;
			}
		}

		/// <summary>
		/// Removes embedded double quotes and wraps the value in quotes so it reaches the helper as
		/// one argument. Example: ab"c becomes "abc"; null or empty becomes "".
		/// </summary>
		static string Quote(string value)
		{
			if (string.IsNullOrEmpty(value))
				return "\"\"";
			return "\"" + value.Replace("\"", string.Empty) + "\"";
		}


		/// <summary>
		/// Copies nothing when the request area is blank after trimming. Otherwise it declares the
		/// string type on the general pasteboard, then writes the code.
		/// </summary>
		void CopyRequestClicked()
		{
			try
			{
				string code = (_requestView.Value ?? string.Empty).Trim();
				if (code.Length == 0)
					return;

				NSPasteboard pb = NSPasteboard.GeneralPasteboard;
				pb.DeclareTypes(new string[] { NSPasteboard.NSPasteboardTypeString }, null);
				pb.SetStringForType(code, NSPasteboard.NSPasteboardTypeString);
			}
			catch (Exception ex)
			{
				Log.WriteErrorLog(string.Format("{0} exception caught in ActivateLicDlg.CopyRequestClicked", ex));
			}
		}

		/// <summary>
		/// Blocks until dismissed; a null detail becomes empty, and the icon follows the style.
		/// </summary>
		void Warn(string title, string detail, NSAlertStyle style)
		{
			using (NSAlert alert = new NSAlert
			{
				AlertStyle = style,
				MessageText = title,
				InformativeText = detail ?? string.Empty,
				Icon = NSImage.ImageNamed(style == NSAlertStyle.Informational ? NSImageName.InfoTemplate : NSImageName.Caution)
			})
			{
				alert.RunModal();
			}
		}

		/// <summary>
		/// Max for nfloat, used by the window clamping and band merging.
		/// </summary>
		static class NMath
		{
			public static nfloat Max(nfloat a, nfloat b) { return a > b ? a : b; }
		}

		#endregion

		[Outlet]
		NSTextField EmailText { get; set; }

		[Outlet]
		NSTextField LicText { get; set; }

		[Outlet]
		NSTextField ProdNameLabelText { get; set; }

        /// <summary>
        /// Order matters. The helper check comes first, then empty email, then empty key. The
        /// globals are stored before the offline branch because RunOfflineRequest reads them.
        /// Online, the upper-cased key is compared with two hashes of the email: HASHCODE1 leads to
        /// the _Standard helper call with product 2, and HASHCODE2 to the _Pro call with product 3.
        /// </summary>
        [Action("ApplyButtonClick:")]
        void ApplyButtonClick(NSObject sender)
        {
            try
			{
				if (!LicenceHelperAvailable ())
					return;

				string strEmail= Regex.Replace(EmailText.StringValue??String.Empty, @"\s+", "");
				if (strEmail.Length <= 0 || strEmail == null)
				{
					NSAlert nSAlert = new NSAlert
					{
						AlertStyle = NSAlertStyle.Warning,
						Icon = NSImage.ImageNamed(NSImageName.Caution),
						MessageText = "Error",
						InformativeText = ConstantsDll.TwoEight
					};
					nSAlert.RunModal();
					return;
				}

				string strLic = Regex.Replace(LicText.StringValue??String.Empty, @"\s+", "");
				if (strLic.Length <= 0 || strLic == null)
				{
					NSAlert nSAlert = new NSAlert
					{
						AlertStyle = NSAlertStyle.Warning,
						Icon = NSImage.ImageNamed(NSImageName.Caution),
						MessageText = "Error",
						InformativeText = ConstantsDll.TwoNine
					};
					nSAlert.RunModal();
					return;
				}

				// Stores the de-spaced but not upper-cased key; the offline code upper-cases it
				// again where it compares.
				ConstantsDll.strEmailG = strEmail;
				ConstantsDll.strLicG = strLic;

				if (OfflineSelected)
				{
					// Result 1 means neither hash matched; result 2 was already shown inside
					// RunOfflineRequest.
					if (RunOfflineRequest() == 1)
					{
						NSAlert nSAlert = new NSAlert
						{
							AlertStyle = NSAlertStyle.Warning,
							Icon = NSImage.ImageNamed(NSImageName.Caution),
							MessageText = "Activation failed",
							InformativeText = ConstantsDll.TENTHREEEIGHT

						};
						nSAlert.RunModal();
					}
					return;
				}

				var strLicUp = strLic.ToUpper();
				var strLicEnc1 = class1Obj.GetEncryptedEmail(strEmail, ConstantsDll.HASHCODE1);
				if (strLicEnc1 == strLicUp)
				{
					var strUnlockKey = "1";

					ProcessStartInfo p = new ProcessStartInfo();
					int iExit = 1;

					p.CreateNoWindow = false;
					p.UseShellExecute = false;
					p.FileName = ConstantsDll.efl;

					p.WindowStyle = ProcessWindowStyle.Hidden;

					p.RedirectStandardOutput = true;
					var isiUnlockStr="1";
					// Helper mode 1 gets the quoted email, the computed hash unquoted, and the
					// product folder name with the _Standard suffix.
					isiUnlockStr = isiUnlockStr + " " + Quote(strEmail) + " " + strLicEnc1 + " " + ConstantsDll.PRODUCTNAMEDIR + "_Standard";
					p.Arguments = isiUnlockStr;

					using (Process exeProcess = Process.Start(p))
					{
						strUnlockKey = exeProcess.StandardOutput.ReadToEnd();
						strUnlockKey = strUnlockKey.Trim();
						exeProcess.WaitForExit();
						iExit = exeProcess.ExitCode;
					}
					// Keeps the helper's trimmed output in the shared global.
					ConstantsDll.NINE25 = strUnlockKey ?? string.Empty;

					switch (iExit)
					{
						// Exit codes 0, 4 and 6 all go on to save the licence; if ActivateLic
						// returns false, no message is shown.
						case 0:
						case 4:
						case 6:
							var iRetVal1 = class1Obj.ActivateLic(2, strEmail, strLicEnc1, 0);
							if (iRetVal1 == true)
							{
								NSAlert nSAlert = new NSAlert
								{
									AlertStyle = NSAlertStyle.Informational,
									InformativeText = ConstantsDll.TwoThree,
									MessageText = ConstantsDll.TwoFour,
									Icon = NSImage.ImageNamed(NSImageName.InfoTemplate)
								};
								nSAlert.RunModal();

								RaiseHideActButton();
								DismissViewController(this);
							}
							break;

						default:

							{
								string strMsg;
								// Exit codes 2, 3 and 5 get their own messages; every other code
								// gets TenTwo.
								switch (iExit)
								{
									case 2:
										strMsg = ConstantsDll.TwoFive;
										break;

									case 3:
										strMsg = ConstantsDll.TwoSix;
										break;

									case 5:
										strMsg = ConstantsDll.TwoSeven;
										break;

									default:
										strMsg = ConstantsDll.TenTwo;
										break;
								}

								NSAlert nSAlert = new NSAlert
								{
									AlertStyle = NSAlertStyle.Warning,
									Icon = NSImage.ImageNamed (NSImageName.Caution),
									InformativeText = strMsg,
									MessageText = "Activation failed"

								};
								nSAlert.RunModal();
							}
							break;
					}
				}
				else
				{
					// Second attempt: the same email hashed with the other code, which selects the
					// _Pro call and product 3.
					strLicEnc1 = class1Obj.GetEncryptedEmail(strEmail, ConstantsDll.HASHCODE2);

					if (strLicEnc1 == strLicUp)
					{
						var iExit = 1;

						var strUnlockKey = "1";
						// This branch has its own try around the helper launch, which logs and
						// returns without an alert; the _Standard branch relies on the outer
						// catch.
						try
						{
							ProcessStartInfo isiUnlock = new ProcessStartInfo();


							isiUnlock.CreateNoWindow = false;
							isiUnlock.UseShellExecute = false;
							isiUnlock.WindowStyle = ProcessWindowStyle.Hidden;
							isiUnlock.RedirectStandardOutput = true;

							isiUnlock.FileName = ConstantsDll.efl;

							var isiUnlockStr="1";
							isiUnlockStr = isiUnlockStr + " " + Quote(strEmail) + " " + strLicEnc1 + "  " + ConstantsDll.PRODUCTNAMEDIR + "_Pro";

							isiUnlock.Arguments = isiUnlockStr;

							using (Process exeProcess = Process.Start(isiUnlock))
							{
								strUnlockKey = exeProcess.StandardOutput.ReadToEnd();
								strUnlockKey = strUnlockKey.Trim();
								exeProcess.WaitForExit();
								iExit = exeProcess.ExitCode;
							}
						}
						catch (Exception exc)
						{
							//Exceptional scenario
							string strException = String.Format("{0} exception caught", exc);
							LogDll.WriteErrorLog(" "+ strException + " in ALDLG.ABC.001004");
							return;
						}

						ConstantsDll.NINE25 = strUnlockKey ?? string.Empty;

						switch (iExit)
						{
							case 0:
							case 4:
							case 6:
								var iRetVal2 = class1Obj.ActivateLic(3, strEmail, strLicEnc1, 0);
								if (iRetVal2 == true)
								{
									NSAlert nSAlert = new NSAlert
									{
										AlertStyle = NSAlertStyle.Informational,
										InformativeText = ConstantsDll.TwoThree,
										MessageText = ConstantsDll.TwoFour,
										Icon = NSImage.ImageNamed(NSImageName.InfoTemplate)
									};
									nSAlert.RunModal();
									RaiseHideActButton();
									DismissViewController(this);
								}
								break;

							default:

								{
									string strMsg;
									switch (iExit)
									{
										case 2:
											strMsg = ConstantsDll.TwoFive;
											break;

										case 3:
											strMsg = ConstantsDll.TwoSix;
											break;

										case 5:
											strMsg = ConstantsDll.TwoSeven;
											break;

										default:
											strMsg = ConstantsDll.TenTwo;
											break;
									}

									NSAlert nSAlert = new NSAlert
									{
										AlertStyle = NSAlertStyle.Warning,
										Icon = NSImage.ImageNamed (NSImageName.Caution),
										InformativeText = strMsg,
										MessageText = "Activation failed"

									};
									nSAlert.RunModal();
								}
								break;
						}

					}
					else
					{
						// Neither hash of the email matched the key.
						NSAlert nSAlert = new NSAlert
						{
							AlertStyle = NSAlertStyle.Warning,
							Icon = NSImage.ImageNamed(NSImageName.Caution),
							MessageText = "Error",
							InformativeText = "Wrong Email id or License key. Please enter the correct details."
						};
						nSAlert.RunModal();
					}
				}
            }
            catch (Exception exc)
            {
				//Exceptional scenario
				string strException = String.Format("{0} exception caught", exc);
				Log.WriteErrorLog(" "+ strException + " in ActivateLicDlg.Apply1");
			}
        }


        [Action("OKButtonClick:")]
        void OKButtonClick(NSObject sender)
        {
            // Presentor must be set, or this call fails.
            Presentor.DismissViewController(this);
        }

		/// <summary>
		/// Disposes each connected outlet and clears its property, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (EmailText != null) {
				EmailText.Dispose ();
				EmailText = null;
			}

			if (LicText != null) {
				LicText.Dispose ();
				LicText = null;
			}

			if (ProdNameLabelText != null) {
				ProdNameLabelText.Dispose ();
				ProdNameLabelText = null;
			}
		}


    }
}
