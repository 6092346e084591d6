/*
 * Shows the product's about box. When the view is about to appear, it fills its label and button
 * texts from ConstantsDll and chooses the product name from strProdTypeG. Each link button opens a
 * URL from ConstantsDll through the system shell. Closing depends on ConstantsDll.aDFlag: when it
 * is set, the dialog ends a modal session and closes its own window; otherwise it asks Presentor
 * to dismiss it, so Presentor must be set before OK is used. Failures in setup or in opening a
 * link are caught and written to the error log with their own AUD code rather than shown.
 */
using Foundation;
using System;
using System.Diagnostics;
using System.Linq;
using AppKit;

namespace MacMBoxExport
{
	[Register ("AboutUsDlg")]
	public class AboutUsDlg : AppKit.NSViewController
	{
		/// <summary>
		/// The controller that presented this dialog. Only OkButtonClick reads it, and only when
		/// aDFlag is false; it stays null unless a caller assigns it.
		/// </summary>
		public AppKit.NSViewController Presentor {
			get {
				return (AppKit.NSViewController)_presentor;
			}
			set {
				_presentor = value;
			}
		}

		AppKit.NSViewController _presentor;

		#region Outlets

		[Outlet]
		AppKit.NSTextField ProdNameLabelText { get; set; }

		[Outlet]
		AppKit.NSButton Sales { get; set; }

		[Outlet]
		AppKit.NSButton Support { get; set; }

		[Outlet]
		AppKit.NSTextField Text1 { get; set; }

		[Outlet]
		AppKit.NSTextField Text2 { get; set; }

		[Outlet]
		AppKit.NSTextField Text3 { get; set; }

		[Outlet]
		AppKit.NSButton Website { get; set; }

		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public AboutUsDlg (IntPtr handle) : base (handle)
		{
			
		}

		public override void ViewWillAppear ()
		{
			base.ViewWillAppear ();
			// One try block covers the whole setup, so an exception at any step skips every later
			// assignment. For example, a null View.Window while hiding the zoom button leaves
			// those controls with their design-time text.
			try {
				this.ProdNameLabelText.StringValue = ConstantsDll.PRODUCTNAMEFORIMAGE1;
				if (ConstantsDll.iBKModeG == 2) {
					//Change the text color for dark mode
					this.ProdNameLabelText.TextColor = NSColor.White;
				}

				View.Window.StandardWindowButton (NSWindowButton.ZoomButton).Hidden = true;
				// The demo name is the fallback. Any strProdTypeG other than "2", "3" or "4" keeps
				// it, so "3" gives PRO_PRODUCTNAME but "7" still shows the demo name.
				string pdtName = ConstantsDll.PRODUCTNAMEDEMO;
				if (ConstantsDll.strProdTypeG == "1") {
					pdtName = ConstantsDll.PRODUCTNAMEDEMO;
				}
				if (ConstantsDll.strProdTypeG == "2") {
					pdtName = ConstantsDll.STANDARD_PRODUCTNAME;
				}
				if (ConstantsDll.strProdTypeG == "3") {
					pdtName = ConstantsDll.PRO_PRODUCTNAME;
				}
				if (ConstantsDll.strProdTypeG == "4") {
					pdtName = ConstantsDll.MGR_PRODUCTNAME;
				}
				Text3.StringValue = pdtName;
				Text2.StringValue = ConstantsDll.ABOUTUS_COPYRIGHT;
				Website.Title=ConstantsDll.ABOUTUS_WEBSITE;
				Support.Title=ConstantsDll.ABOUTUS_SUPPORT;
				Sales.Title=ConstantsDll.ABOUTUS_SALES;
			
			} catch (Exception ex) {
				string strError=string.Format("{0} exception caught",ex);
				Log.WriteErrorLog(" "+strError+" in AUD.004 func");
			}

		}


		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			// Records the view's own frame size as the preferred size, so the presentation uses
			// the size laid out in the designer.
			this.PreferredContentSize = View.Frame.Size;
		}

		public override void ViewWillDisappear ()
		{
			base.ViewWillDisappear ();
		}

		#endregion

		#region Actions


		[Action ("AboutBoxURL1:")]
		void AboutBoxURL1 (Foundation.NSObject sender) {
			try {
				// UseShellExecute lets the system open the URL with its default handler instead of
				// treating it as a program to run.
				Process.Start (new ProcessStartInfo (ConstantsDll.WEBSITEURL) { UseShellExecute = true });
			} catch (Exception ex) {
				string strError=string.Format("{0} exception caught",ex);
				Log.WriteErrorLog(" "+strError+" in AUD.001 func");
			}
		}

		[Action ("AboutBoxURL2:")]
		void AboutBoxURL2 (Foundation.NSObject sender) {
			try {
				Process.Start (new ProcessStartInfo (ConstantsDll.SUPPORTURL) { UseShellExecute = true });
			}catch (Exception ex) {
				string strError=string.Format("{0} exception caught",ex);
				Log.WriteErrorLog(" "+strError+" in AUD.003 func");
			}
		}

		[Action ("AboutBoxURL3:")]
		void AboutBoxURL3 (Foundation.NSObject sender) {
			try {
				Process.Start (new ProcessStartInfo (ConstantsDll.BUYURL) { UseShellExecute = true });
			} catch (Exception ex) {
				string strError=string.Format("{0} exception caught",ex);
				Log.WriteErrorLog(" "+strError+" in AUD.002 func");
			}
		}

		[Action ("OkButtonClick:")]
		void OkButtonClick (Foundation.NSObject sender) {
			if (ConstantsDll.aDFlag) {
				// StopModal only ends the modal run loop, so the window is then closed explicitly.
				NSApplication.SharedApplication.StopModal ();
				View.Window.Close ();
			} else {
				// Throws if Presentor was never assigned; that case is not caught here.
				Presentor.DismissViewController (this);
			}
		}

		#endregion

		#region Private

		private void ReleaseDesignerOutlets ()
		{
			if (ProdNameLabelText != null) {
				ProdNameLabelText.Dispose ();
				ProdNameLabelText = null;
			}
			if (Text1 != null) {
				Text1.Dispose ();
				Text1 = null;
			}
			if (Text2 != null) {
				Text2.Dispose ();
				Text2 = null;
			}
			if (Text3 != null) {
				Text3.Dispose ();
				Text3 = null;
			}
			if (Website != null) {
				Website.Dispose ();
				Website = null;
			}
			if (Support != null) {
				Support.Dispose ();
				Support = null;
			}
			if (Sales != null) {
				Sales.Dispose ();
				Sales = null;
			}

		}
		#endregion
	}
}
