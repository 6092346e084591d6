/*
 * Runs a step-by-step export wizard held in a tab view, with Tab1, Tab2, Tab3, Tab31 and Tab4 as
 * its pages. It shows error alerts, sets up the licence and About dialogs when their segues fire,
 * and declares the storyboard outlets and actions. It also handles the Back, Browse, Buy,
 * date-range, date-type and end-date clicks. Back finds which tab is selected, moves to the tab
 * before it and resets the Next/Stop buttons, repainting them when iBKMode is 2. The handlers
 * share state with the rest of the class through iBKMode, strProductType, strDestFilePathTab3 and
 * ConstantsDll.iDateType.
 */
using System;
using System.IO;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		#region Functions
		/// <summary>
		/// Create folder failed alert.
		/// </summary>
		public void CreatFolderFailedAlert()
		{
			// Critical style with the "unavailable" status icon; RunModal blocks the caller until
			// the user dismisses the alert.
			var myAlertCreateFolderDone = new NSAlert()
			{
				AlertStyle = NSAlertStyle.Critical,
				InformativeText = "Create folder failed. Error code: ErrorFolderNotFound",
				MessageText = "Failed",
				Icon = NSImage.ImageNamed(NSImageName.StatusUnavailable)
			};
			myAlertCreateFolderDone.RunModal();
		}

		public void MboxErrorAlert()
		{
			// Showing the alert is wrapped so that a failure inside AppKit is only written to the
			// error log and never reaches the caller.
			try
			{
				var myError = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.StatusUnavailable),
					MessageText = "Error in creating mbox file."
				};
				myError.RunModal();
			}
			catch (Exception ex)
			{
				// The exception is formatted through the shared ConstantsDll.One pattern, and a
				// location tag is appended so the log entry can be traced back to this method.
				var str = String.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + str + " in VC.MEA01");
			}
		}

		/// <summary>
		/// Enable Tab4 back button.
		/// </summary>
		public void EnableTab4BackButton()
		{
			// Used once an export ends: Back becomes usable again and Stop is greyed out so the
			// finished job cannot be stopped.
			BackButton.Enabled = true;
			StopButton.Enabled = false;
		}

		public override void PrepareForSegue(NSStoryboardSegue segue, NSObject sender)
		{
			// The base call runs first, then the segue identifier picks the dialog to set up; any
			// other identifier falls through and nothing is set up.
			base.PrepareForSegue(segue, sender);
			switch (segue.Identifier)
			{
				case "LicModalSegue":
					var myLicDlg = segue.DestinationController as ActivateLicDlg;
					// The handler runs when the licence dialog raises HideActButton. It reads the
					// product type again from the config file, so the window reflects the licence
					// state that was just saved rather than the value cached in strProductType.
					myLicDlg.HideActButton += (s, e) =>
					{
						ActLic.Hidden = true;
						strProductType = Constants.class1Obj.ReadEntryFromConfigFile();
						// ConstantsDll.Four means the standard edition: the activate button is
						// hidden and the PDF1 option and its two labels are disabled and unticked,
						// so it cannot stay selected.
						if (strProductType == ConstantsDll.Four)
						{
							ActLic.Enabled = false;
							ActLic.Hidden = true;
							SetWindowTitle(ConstantsDll.STANDARD_PRODUCTNAME);
							CheckPDF1.Enabled = false;
							CheckPDF1Text1.Enabled = false;
							CheckPDF1Text2.Enabled = false;
							CheckPDF1.State = NSCellStateValue.Off;
						}
						else if (strProductType == ConstantsDll.Five)
						{
							ActLic.Enabled = false;
							ActLic.Hidden = true;
							SetWindowTitle(ConstantsDll.PRO_PRODUCTNAME);
							ProSettingText.Hidden = true;
						}
						else
						{
							ActLic.Enabled = true;
							ActLic.Hidden = false;
							SetWindowTitle(ConstantsDll.PRODUCTNAMEDEMO);
						}
					};
					// Presentor gives the dialog a reference back to this controller; the About
					// dialog below receives the same reference.
					myLicDlg.Presentor = this;
					break;
				case "AbtModalSegue":
					var myAboutDlg = segue.DestinationController as AboutUsDlg;
					myAboutDlg.Presentor = this;
					break;
			}
		}
		#endregion
		#region Outlets
		/// <summary>
		/// Each outlet is set from the storyboard connection of the same name when the view loads.
		/// Renaming a property here without updating the storyboard leaves that property null.
		/// </summary>
		[Outlet]
		NSButton ActLic { get; set; }

		[Outlet]
		NSButton BackButton { get; set; }

		[Outlet]
		NSButton CheckPDF1 { get; set; }

		[Outlet]
		NSTextField CheckPDF1Text1 { get; set; }

		[Outlet]
		NSTextField CheckPDF1Text2 { get; set; }

		[Outlet]
		NSButton CheckPDF2 { get; set; }

		[Outlet]
		NSButton CheckPDF3 { get; set; }

		[Outlet]
		NSButton CheckPDF4 { get; set; }

		[Outlet]
		NSComboBox ComboExportType { get; set; }

		[Outlet]
		NSComboBox ComboNameCon { get; set; }

		[Outlet]
		NSButton DateRange { get; set; }

		[Outlet]
		NSButton DateTypeA { get; set; }

		[Outlet]
		NSButton DateTypeR { get; set; }

		[Outlet]
		NSTextField DestPathField { get; set; }

		[Outlet]
		NSPopUpButton EDate { get; set; }

		[Outlet]
		NSTextField EDLabel { get; set; }

		[Outlet]
		NSPopUpButton EMonth { get; set; }

		[Outlet]
		NSButton ExImage { get; set; }

		[Outlet]
		NSTextField ExImageLabel { get; set; }

		[Outlet]
		NSPopUpButton EYear { get; set; }

		[Outlet]
		NSProgressIndicator FirstProgressBar { get; set; }

		[Outlet]
		NSButton NextButton { get; set; }

		[Outlet]
		NSPopUpButtonCell PopupCellExportType { get; set; }

		[Outlet]
		NSPopUpButton PopupExportType { get; set; }

		[Outlet]
		NSPopUpButton PopupNameCon { get; set; }

		[Outlet]
		NSTextField ProdNameLabelText1 { get; set; }

		[Outlet]
		NSTextField ProdNameLabelText2 { get; set; }

		[Outlet]
		NSTextField ProSettingText { get; set; }

		[Outlet]
		NSPopUpButton SDate { get; set; }

		[Outlet]
		NSTextField SDLabel { get; set; }

		[Outlet]
		NSButton SingleCSV { get; set; }

		[Outlet]
		NSPopUpButton SMonth { get; set; }

		[Outlet]
		NSButton StopButton { get; set; }

		[Outlet]
		NSPopUpButton SYear { get; set; }

		[Outlet]
		NSTabViewItem Tab1 { get; set; }

		[Outlet]
		NSButton Tab1AddFiles { get; set; }

		[Outlet]
		NSButton Tab1AddFolder { get; set; }

		[Outlet]
		NSProgressIndicator Tab1BusyCursor { get; set; }

		[Outlet]
		NSButton Tab1Remove { get; set; }

		[Outlet]
		NSButton Tab1RemoveAll { get; set; }

		[Outlet]
		NSTableView Tab1Table { get; set; }

		[Outlet]
		NSTableColumn Tab1TableColumn1 { get; set; }

		[Outlet]
		NSTabViewItem Tab2 { get; set; }

		[Outlet]
		NSButton Tab2StopButton { get; set; }

		[Outlet]
		NSOutlineView Tab2Table { get; set; }

		[Outlet]
		NSTableColumn Tab2TableColumn1 { get; set; }

		[Outlet]
		NSProgressIndicator Tab2WaitCursor { get; set; }

		[Outlet]
		NSTextField Tab2WaitMessage { get; set; }

		[Outlet]
		NSTextField Tab2WaitMessage2 { get; set; }

		[Outlet]
		NSTabViewItem Tab3 { get; set; }

		[Outlet]
		NSTabViewItem Tab31 { get; set; }

		[Outlet]
		NSButton Tab31Att { get; set; }

		[Outlet]
		NSButton Tab31Body { get; set; }

		[Outlet]
		NSButton Tab31Cc { get; set; }

		[Outlet]
		NSButton Tab31Date { get; set; }

		[Outlet]
		NSButton Tab31From { get; set; }

		[Outlet]
		NSButton Tab31FromS { get; set; }

		[Outlet]
		NSTextField Tab31FromSText { get; set; }

		[Outlet]
		NSButton Tab31MainSetting { get; set; }

		[Outlet]
		NSButton Tab31MainSettingS { get; set; }

		[Outlet]
		NSButton Tab31Sub { get; set; }

		[Outlet]
		NSButton Tab31SubS { get; set; }

		[Outlet]
		NSTextField Tab31SubSText { get; set; }

		[Outlet]
		NSButton Tab31Time { get; set; }

		[Outlet]
		NSButton Tab31To { get; set; }

		[Outlet]
		NSButton Tab31ToS { get; set; }

		[Outlet]
		NSTextField Tab31ToSText { get; set; }

		[Outlet]
		NSBox Tab3Box2 { get; set; }

		[Outlet]
		NSButton Tab3Box2DestBrowseButton { get; set; }

		[Outlet]
		NSTextField Tab3Box2DestEdit { get; set; }

		[Outlet]
		NSTextField Tab3Box2DestText { get; set; }

		[Outlet]
		NSButton Tab3Box2THelp { get; set; }

		[Outlet]
		NSBox Tab3Box3 { get; set; }

		[Outlet]
		NSComboBox Tab3Box3C1 { get; set; }

		[Outlet]
		NSPopUpButton Tab3Box3C2 { get; set; }

		[Outlet]
		NSTextField Tab3Box3Text { get; set; }

		[Outlet]
		NSBox Tab3Box4 { get; set; }

		[Outlet]
		NSButton Tab3Box4Check { get; set; }

		[Outlet]
		NSTextField Tab3Box4EditEmail { get; set; }

		[Outlet]
		NSTextField Tab3Box4EditHost { get; set; }

		[Outlet]
		NSTextField Tab3Box4EditPass { get; set; }

		[Outlet]
		NSSecureTextField Tab3Box4EditPassword { get; set; }

		[Outlet]
		NSTextField Tab3Box4EditPort { get; set; }

		[Outlet]
		NSTextField Tab3Box4TeaxPass { get; set; }

		[Outlet]
		NSTextField Tab3Box4Text { get; set; }

		[Outlet]
		NSTextField Tab3Box4TextEmail { get; set; }

		[Outlet]
		NSTextField Tab3Box4TextHost { get; set; }

		[Outlet]
		NSTextField Tab3Box4TextPort { get; set; }

		[Outlet]
		NSTextField Tab3Check2ProFlag1 { get; set; }

		[Outlet]
		NSTextField Tab3ProSet { get; set; }

		[Outlet]
		NSTabViewItem Tab4 { get; set; }

		[Outlet]
		NSButton Tab4DefaultFolder { get; set; }

		[Outlet]
		NSTextField Tab4FileCount { get; set; }

		[Outlet]
		NSProgressIndicator Tab4ProgressBar { get; set; }

		[Outlet]
		NSTableView Tab4Table { get; set; }

		[Outlet]
		NSTableColumn Tab4TableColumn1 { get; set; }

		[Outlet]
		NSTableColumn Tab4TableColumn2 { get; set; }

		[Outlet]
		NSTableColumn Tab4TableColumn3 { get; set; }

		[Outlet]
		NSTableColumn Tab4TableColumn4 { get; set; }

		[Outlet]
		NSTabView TabView { get; set; }
		#endregion
		#region Actions
		/// <summary>
		/// Partial declarations whose selector strings must match the storyboard; their bodies are
		/// the partial implementations further down in this file.
		/// </summary>
		[Action("BackButtonClick:")]
		partial void BackButtonClick(NSObject sender);

		[Action("BrowseButtonClick:")]
		partial void BrowseButtonClick(NSObject sender);

		[Action("BuyButtonClick:")]
		partial void BuyButtonClick(NSObject sender);

		[Action("DateRangeClick:")]
		partial void DateRangeClick(NSObject sender);

		[Action("DateTypeClick:")]
		partial void DateTypeClick(NSObject sender);

		[Action("EDateClick:")]
		partial void EDateClick(NSObject sender);
		#endregion
		#region Tab4back_button

		/// <summary>
		/// BackButton click
		/// </summary>
		/// <param name="sender">NSObject</param>
		partial void BackButtonClick(NSObject sender)
		{
			try
			{
				// Four independent blocks each test one tab and return once that tab is handled,
				// so at most one step back happens per click. If Tab1 is selected, no block
				// matches and nothing changes.
				if (TabView.Selected == Tab2)
				{
					// Going from Tab2 to item 0 is the first step of the wizard, so Back is
					// disabled and hidden there, and Next is shown with the title "Next".
					var myTab1 = TabView.Item(0);
					TabView.Select(myTab1);
					BackButton.Enabled = false;
					BackButton.Hidden = true;
					StopButton.Hidden = true;
					NextButton.Enabled = true;
					NextButton.Hidden = false;
					NextButton.Title = "Next";
					// Mode 2 paints Next itself. The background colour depends on which of three
					// ConstantsDll values PRODUCTROOTDIR equals, and if none match the existing
					// background is kept. The title is then rebuilt in white across its full
					// length.
					if (iBKMode == 2)
					{
						try
						{
							if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.Nine)
							{
								NextButton.Cell.BackgroundColor = NSColor.FromRgb(55, 79, 117);
							}
							if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.OptionTen)
							{
								NextButton.Cell.BackgroundColor = NSColor.FromRgb(24, 91, 215);
							}
							if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.TenOne)
							{
								NextButton.Cell.BackgroundColor = NSColor.FromRgb(88, 156, 241);
							}
							var myNSColor = NSColor.White;
							// The range is built from Cell.Title after the title was set to "Next"
							// above, so the white attribute covers the whole new text. Reordering
							// these steps would colour stale text.
							var nsRange = new NSRange(0, NextButton.Cell.Title.Length);
							var attNextImport = new NSMutableAttributedString(NextButton.Cell.Title);
							attNextImport.AddAttribute(NSStringAttributeKey.ForegroundColor, myNSColor, nsRange);
							NextButton.Cell.AttributedTitle = attNextImport;
						}
						catch (Exception ex)
						{
							var str = String.Format(ConstantsDll.One, ex);
							LogDll.WriteErrorLog(" " + str + " in VC.BBC.01010120");
						}
					}
					return;
				}
			}
			catch (Exception ex)
			{
				// If the step itself fails, the exception text is both logged and shown. The
				// return then stops the later blocks from testing other tabs against a
				// half-updated view.
				var str = String.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + str + " in BackButtonClick01 func");
				var myError = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.StatusUnavailable),
					MessageText = str
				};
				myError.RunModal();
				return;
			}
			try
			{
				if (TabView.Selected == Tab3)
				{
					// Going back from Tab3 selects item 1, which is an inner step, so Back stays
					// visible and enabled.
					var myTab2 = TabView.Item(1);
					TabView.Select(myTab2);
					BackButton.Enabled = true;
					BackButton.Hidden = false;
					StopButton.Hidden = true;
					NextButton.Enabled = true;
					NextButton.Hidden = false;
					NextButton.Title = "Next";
					if (iBKMode == 2)
					{
						try
						{
							if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.Nine)
							{
								NextButton.Cell.BackgroundColor = NSColor.FromRgb(55, 79, 117);
							}
							if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.OptionTen)
							{
								NextButton.Cell.BackgroundColor = NSColor.FromRgb(24, 91, 215);
							}
							if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.TenOne)
							{
								NextButton.Cell.BackgroundColor = NSColor.FromRgb(88, 156, 241);
							}
							var myNSColor = NSColor.White;
							var nsRange = new NSRange(0, NextButton.Cell.Title.Length);
							var attNextImport = new NSMutableAttributedString(NextButton.Cell.Title);
							attNextImport.AddAttribute(NSStringAttributeKey.ForegroundColor, myNSColor, nsRange);
							NextButton.Cell.AttributedTitle = attNextImport;
						}
						catch (Exception ex)
						{
							var str = String.Format(ConstantsDll.One, ex);
							LogDll.WriteErrorLog(" " + str + " in VC.NBC.0101012010");
						}
					}
					return;
				}
			}
			catch (Exception ex)
			{
				var str = String.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + str + " in BackButtonClick02 func");
				var myError = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.StatusUnavailable),
					MessageText = str
				};
				myError.RunModal();
				return;
			}
			try
			{
				if (TabView.Selected == Tab31)
				{
					// Going back from Tab31 selects item 2. The same Next styling as above is
					// reapplied, because the new title would otherwise lose the white text.
					var myTab21 = TabView.Item(2);
					TabView.Select(myTab21);
					BackButton.Enabled = true;
					BackButton.Hidden = false;
					StopButton.Hidden = true;
					NextButton.Enabled = true;
					NextButton.Hidden = false;
					NextButton.Title = "Next";
					if (iBKMode == 2)
					{
						try
						{
							if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.Nine)
							{
								NextButton.Cell.BackgroundColor = NSColor.FromRgb(55, 79, 117);
							}
							if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.OptionTen)
							{
								NextButton.Cell.BackgroundColor = NSColor.FromRgb(24, 91, 215);
							}
							if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.TenOne)
							{
								NextButton.Cell.BackgroundColor = NSColor.FromRgb(88, 156, 241);
							}
							var myNSColor = NSColor.White;
							var nsRange = new NSRange(0, NextButton.Cell.Title.Length);
							var attNextImport = new NSMutableAttributedString(NextButton.Cell.Title);
							attNextImport.AddAttribute(NSStringAttributeKey.ForegroundColor, myNSColor, nsRange);
							NextButton.Cell.AttributedTitle = attNextImport;
						}
						catch (Exception ex)
						{
							var str = String.Format(ConstantsDll.One, ex);
							LogDll.WriteErrorLog(" " + str + " in VC.NBC.0101012010");
						}
					}
					return;
				}
			}
			catch (Exception ex)
			{
				// This handler formats with its own literal pattern and writes through Log rather
				// than LogDll, but like the others it shows the text and returns.
				var str = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + str + " in BackButtonClick02 func");
				var myError = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.StatusUnavailable),
					MessageText = str
				};
				myError.RunModal();
				return;
			}
			try
			{
				if (TabView.Selected == Tab4)
				{
					// Going back from Tab4 selects item 3 and relabels Next as "Export". Stop is
					// hidden and its title reset to "Stop", so it reads correctly the next time it
					// is shown.
					var myTab3 = TabView.Item(3);
					TabView.Select(myTab3);
					NextButton.Title = "Export";
					BackButton.Enabled = true;
					BackButton.Hidden = false;
					StopButton.Hidden = true;
					StopButton.Title = "Stop";
					NextButton.Enabled = true;
					NextButton.Hidden = false;
					if (iBKMode == 2)
					{
						try
						{
							if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.Nine)
							{
								NextButton.Cell.BackgroundColor = NSColor.FromRgb(55, 79, 117);
							}
							if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.OptionTen)
							{
								NextButton.Cell.BackgroundColor = NSColor.FromRgb(24, 91, 215);
							}
							if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.TenOne)
							{
								NextButton.Cell.BackgroundColor = NSColor.FromRgb(88, 156, 241);
							}
							var myNSColor = NSColor.White;
							var nsRange = new NSRange(0, NextButton.Cell.Title.Length);
							var attNextImport = new NSMutableAttributedString(NextButton.Cell.Title);
							attNextImport.AddAttribute(NSStringAttributeKey.ForegroundColor, myNSColor, nsRange);
							NextButton.Cell.AttributedTitle = attNextImport;
						}
						catch (Exception ex)
						{
							var str = String.Format(ConstantsDll.One, ex);
							LogDll.WriteErrorLog(" " + str + " in VC.NBC.01010130");
						}
						// In mode 2 Stop gets a fixed background whatever PRODUCTROOTDIR is. Its
						// reset title is then recoloured white the same way as Next.
						try
						{

							StopButton.Cell.BackgroundColor = NSColor.FromRgb(55, 79, 117);
							var myNSColor = NSColor.White;
							var nsRange = new NSRange(0, StopButton.Cell.Title.Length);
							var myStopButton = new NSMutableAttributedString(StopButton.Cell.Title);
							myStopButton.AddAttribute(NSStringAttributeKey.ForegroundColor, myNSColor,
								nsRange);
							StopButton.Cell.AttributedTitle = myStopButton;
						}
						catch (Exception ex)
						{
							var str = String.Format(ConstantsDll.One, ex);
							LogDll.WriteErrorLog(" " + str + " in VC.NBC.01010140");
						}
					}
				}
			}
			catch (Exception ex)
			{
				var str = String.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + str + " in BackButtonClick03 func");
				var myError = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.StatusUnavailable),
					MessageText = str
				};
				myError.RunModal();
			}
		}
		#endregion
		#region Tab3Back_button
		/// <summary>
		/// BrowseButtonClick
		/// </summary>
		/// <param name="sender">NSObject</param>
		partial void BrowseButtonClick(NSObject sender)
		{
			try
			{
				// The panel allows directories only and a single selection, so Url always names
				// exactly one folder when the user confirms.
				var openDlg = NSOpenPanel.OpenPanel;
				openDlg.CanChooseFiles = false;
				openDlg.AllowsMultipleSelection = false;
				openDlg.CanChooseDirectories = true;

				// A result of 1 is the OK response. On cancel, both the text field and
				// strDestFilePathTab3 keep their previous values.
				if (openDlg.RunModal() == 1)
				{
					// The chosen path is written both to the visible field and to
					// strDestFilePathTab3, which the export step reads. These two assignments have
					// to stay together so the field and the variable agree.
					var myStrFileNameX = openDlg.Url.Path;
					DestPathField.StringValue = myStrFileNameX;
					strDestFilePathTab3 = myStrFileNameX;
				}
			}
			catch (Exception ex)
			{
				// If choosing a folder throws, the user is told and both the field and the shared
				// path fall back to the Desktop, so a destination is always set.
				var str = String.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + str + " in BrowseButtonClick func");
				var myError = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					MessageText =
						"Error003: Error occured during destination folder selection. " + str +
						" Desktop has been set as a destination folder.",
					Icon = NSImage.ImageNamed(NSImageName.StatusUnavailable),
				};
				myError.RunModal();
				DestPathField.StringValue =
					System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
				strDestFilePathTab3 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
			}
		}
		#endregion

		partial void BuyButtonClick(NSObject sender)
		{
			try
			{
				// UseShellExecute lets the system open ConstantsDll.BUYURL with its default
				// handler. If that fails, the error is only logged and no alert is shown.
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(ConstantsDll.BUYURL) { UseShellExecute = true });
			}
			catch (Exception ex)
			{
				var str = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + str + " in VC.BBC.001");
			}
		}

		partial void DateRangeClick(NSObject sender)
		{
			// The checkbox state decides whether all eight date controls and both labels take part
			// in the filter. They are always switched together, so they never end up partly
			// enabled.
			if (DateRange.State == NSCellStateValue.On)
			{
				SDLabel.Enabled = true;
				EDLabel.Enabled = true;
				SDate.Enabled = true;
				EDate.Enabled = true;
				SMonth.Enabled = true;
				EMonth.Enabled = true;
				SYear.Enabled = true;
				EYear.Enabled = true;
				// When enabled, the label colour follows iBKMode: 1 gives black text, and any
				// other mode gives white text.
				if (iBKMode == 1)
				{
					SDLabel.TextColor = NSColor.Black;
					EDLabel.TextColor = NSColor.Black;
				}
				else
				{
					SDLabel.TextColor = NSColor.White;
					EDLabel.TextColor = NSColor.White;
				}
			}
			else
			{
				SDLabel.Enabled = false;
				EDLabel.Enabled = false;
				SDate.Enabled = false;
				EDate.Enabled = false;
				SMonth.Enabled = false;
				EMonth.Enabled = false;
				SYear.Enabled = false;
				EYear.Enabled = false;
				// When disabled, the labels turn light grey in every mode, which makes the
				// inactive filter look dimmed.
				SDLabel.TextColor = NSColor.LightGray;
				EDLabel.TextColor = NSColor.LightGray;
			}
		}

		partial void DateTypeClick(NSObject sender)
		{
			// A sender tagged 1 selects date type 0 (received). Any other tag, including the
			// default 0, selects type 1 (sent), the values the engine reads.
			if ((sender as NSButton).Tag == 1)
			{
				ConstantsDll.iDateType = 0;
			}
			else
			{
				ConstantsDll.iDateType = 1;
			}
		}

		partial void EDateClick(NSObject sender)
		{
			// Clamps the end day to what the chosen end month allows. Each check reads the current
			// selection, so after a clamp the later month tests see the corrected day.
			if (EMonth.SelectedItem.Title == ConstantsDll.LabelTenNineteen)
			{
				// The leap test needs the year divisible by 4 and not by ConstantsDll.ONHUDL, or
				// divisible by 400. For example, 2024 passes on the first clause, 2000 passes only
				// through the 400 clause, and 2023 fails both.
				var myEYear = int.Parse(EYear.SelectedItem.Title);
				if (myEYear % 4 == 0 && myEYear % ConstantsDll.ONHUDL != 0
					|| myEYear % 400 == 0)
				{
					// In a leap year, a day greater than ConstantsDll.TWNIDL is moved to the item
					// at index ConstantsDll.TwentyDl. SelectItem takes an item index here, not a
					// day number.
					if (int.Parse(EDate.SelectedItem.Title) > ConstantsDll.TWNIDL)
					{
						EDate.SelectItem(ConstantsDll.TwentyDl);
					}
				}
				else
				{
					if (int.Parse(EDate.SelectedItem.Title) > ConstantsDll.TwentyDl)
					{
						// In other years, a day greater than ConstantsDll.TwentyDl is moved to the
						// item at index 27.
						EDate.SelectItem(27);
					}
				}
			}
			// The four months compared below each reject a day above 30; for example, a selected
			// 31 is moved to the item at index ConstantsDll.TWNIDL. int.Parse assumes every day
			// title is a number.
			if (EMonth.SelectedItem.Title == ConstantsDll.FourThree)
			{
				if (int.Parse(EDate.SelectedItem.Title) > 30)
				{
					EDate.SelectItem(ConstantsDll.TWNIDL);
				}
			}
			// Same 30-day clamp for the month titled ConstantsDll.FourOne.
			if (EMonth.SelectedItem.Title == ConstantsDll.FourOne)
			{
				if (int.Parse(EDate.SelectedItem.Title) > 30)
				{
					EDate.SelectItem(ConstantsDll.TWNIDL);
				}
			}
			// Same 30-day clamp for the month titled ConstantsDll.FourTwo.
			if (EMonth.SelectedItem.Title == ConstantsDll.FourTwo)
			{
				if (int.Parse(EDate.SelectedItem.Title) > 30)
				{
					EDate.SelectItem(ConstantsDll.TWNIDL);
				}
			}
			// Same 30-day clamp for the month titled ConstantsDll.FourFour. Months that match none
			// of these titles are left unchanged.
			if (EMonth.SelectedItem.Title == ConstantsDll.FourFour)
			{
				if (int.Parse(EDate.SelectedItem.Title) > 30)
				{
					EDate.SelectItem(ConstantsDll.TWNIDL);
				}
			}
		}
	}
}
