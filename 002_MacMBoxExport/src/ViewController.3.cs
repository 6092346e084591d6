/*
 * Refreshes the scan and export screens: status labels, the per-file export table, the progress
 * bar, busy indicators and the window's close button. The table methods rebuild every row on each
 * call from parallel lists that share one index per file, so each list needs at least
 * iFileCountForDispaly entries. The two completion methods re-enable navigation, pin the bar at
 * 100, show a summary alert and then open the destination path. ThreadInitializaion clears the
 * shared counters and lists before a new run. Most methods log caught errors instead of
 * rethrowing; the close-button helpers and OnExceptionRaisedInThread have no try block.
 */
using System;
using System.IO;
using AppKit;
using Foundation;
using Aspose.Email.Mapi;
using System.Diagnostics;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		/// <summary>
		/// Picks the final scan message from Tab2StopFlag: only the value 1 counts as aborted, and
		/// any other value reports completion. The stop button is disabled in both cases.
		/// </summary>
		public void Tab2UIStatusUpdatePostOLMScan()
		{
			try
			{
				if (Tab2StopFlag == 1) {
					Tab2WaitMessage2.StringValue = "File(s) scanning is aborted";
				} else {
					Tab2WaitMessage2.StringValue = "File(s) scanning is complete";
				}
				this.Tab2StopButton.Enabled = false;

			}
			catch(Exception ex)
			{
				string strMailException = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + strMailException + " in VC.Tab2UIStatusUpdatePostOLMScan func");
			}
		}

		public void Tab2ScanInProgressStatusUpdate()
		{
			try {
				// Copies whatever text Tab2StatusUpdateStr holds at the moment of the call, so the
				// caller must set that field first.
				Tab2WaitMessage.StringValue = Tab2StatusUpdateStr;
			} catch (Exception ex) {
				string strMailException = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + strMailException + " in VC.Tab2ScanInProgressStatusUpdate func");
			}
				
		}

		public void HideXButton()
		{
			// Greys out the close button rather than removing it; ShowXButton undoes this, and
			// both completion methods call it.
			View.Window.StandardWindowButton(NSWindowButton.CloseButton).Enabled = false;
		}

		public void ShowXButton()
		{
			View.Window.StandardWindowButton(NSWindowButton.CloseButton).Enabled = true;
		}

		/// <summary>
		/// Clears and refills Tab4TableList on every call, so rows are never updated in place and
		/// the table always mirrors the shared count lists.
		/// </summary>
		public void UpdateExportStatus ()
		{
			try
			{
				Tab4DataSourceObj.Tab4TableList.Clear ();
				// Index runs over the first iFileCountForDispaly entries of TotMailCountList,
				// TotExportedCountList, inputListFin and ExportedStatusList, all read by the same
				// position.
				for (int Index = 0; Index <iFileCountForDispaly;Index++)
				{
					string strStatus;
					strStatus= ConstantsDll.TotMailCountList[Index].ToString();

					//While the export is in progress the total count is not yet known, so an animated placeholder is shown instead.
					if(ConstantsDll.TotMailCountList[Index]==0)
					{
						// A file with neither a known total nor any exported mail shows a plain
						// "0" instead of the animation.
						if((ConstantsDll.TotExportedCountList[Index]==0))
						{
							strStatus="0";
						}
						else
						{
							// iProgressFlag cycles 0 to 1 to 2 to 0 and is shared by all rows and
							// calls. For example, three unfinished rows starting at flag 0 get
							// SixZero, SixOne and SixTwo, and the next call resumes from flag 0.
							switch(iProgressFlag)
							{
							case(0):
								{
									strStatus=ConstantsDll.SixZero;
									iProgressFlag=1;
									break;
								}
							case(1):
								{
									strStatus=ConstantsDll.SixOne;
									iProgressFlag=2;
									break;
								}
							case(2):
								{
									strStatus=ConstantsDll.SixTwo;
									iProgressFlag=0;
									break;
								}
							}
						}
					}
					Tab4DataSourceObj.Tab4TableList.Add(new Tab4Table(ConstantsDll.inputListFin[Index],strStatus,ConstantsDll.TotExportedCountList[Index].ToString(),ExportedStatusList[Index]));
				}
				// A new delegate is created on each refresh over the same data source before the
				// reload.
				this.Tab4Table.DataSource = Tab4DataSourceObj;
				this.Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);
				this.Tab4Table.ReloadData ();
				// Scrolls to the last row, so five files scroll to row 4 and the newest file stays
				// in view.
				this.Tab4Table.ScrollRowToVisible(iFileCountForDispaly-1);
				this.Tab4FileCount.DoubleValue = ConstantsDll.iFileCount;
			}
			catch (Exception ex)
			{
				string strMailException = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog (" " + strMailException + " in UpdateExportStatus func");
			}
		}

		/// <summary>
		/// Updates the export status on complete.
		/// </summary>
		public void UpdateExportStatusOnComplete()
		{
			try
			{
				Tab4DataSourceObj.Tab4TableList.Clear ();
				for (int iCnt = 0; iCnt <iFileCountForDispaly;iCnt++)
				{
					string strStatus;
					strStatus= ConstantsDll.TotMailCountList[iCnt].ToString();
					// At completion, the animated placeholder is replaced by a fixed "..." for
					// files whose total is still 0 but that exported something. Unlike
					// UpdateExportStatus, this method does not scroll.
					if(ConstantsDll.TotMailCountList[iCnt]==0 && ConstantsDll.TotExportedCountList[iCnt]!=0)
					{
						strStatus="...";
					}

					Tab4DataSourceObj.Tab4TableList.Add(new Tab4Table(ConstantsDll.inputListFin[iCnt],strStatus,ConstantsDll.TotExportedCountList[iCnt].ToString(),ExportedStatusList[iCnt]));
                    
				}
				this.Tab4Table.DataSource = Tab4DataSourceObj;
				this.Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);
				this.Tab4Table.ReloadData ();
				this.Tab4FileCount.DoubleValue = ConstantsDll.iFileCount;
            
			}
			catch (Exception ex)
			{
				string strMailException = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog (" " + strMailException + " in VC>UESOC.001 ");
			}
		}

		public void UpdateProgressBar ()
		{
			try
			{
				// The product is stored in FileProgress so that UpdateIntermediateProgressBar can
				// add to it. For example, a ProgressValue of 20 with 3 files gives 60.
				FileProgress = ConstantsDll.ProgressValue * iFileCountForDispaly;
				Tab4ProgressBar.DoubleValue = FileProgress;
			}
			catch (Exception ex)
			{
				string strMailException = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog (" " + strMailException + " in VC.UPB.001 ");
            
			}
		}
		public void UpdateIntermediateProgressBar ()
		{
			try
			{
				// IntermediateProgress grows on each call and is not reset here. With FileProgress
				// at 60 and a step of 2, three calls show 66 on the bar.
				ConstantsDll.IntermediateProgress = ConstantsDll.IntermediateProgress + ConstantsDll.IntermediateProgressValue;
				Tab4ProgressBar.DoubleValue = FileProgress + (ConstantsDll.IntermediateProgress);
			}
			catch(Exception ex)
			{
				string strMailException = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog (" " + strMailException + " in VC.UIPB.001"); 
			}
		}

		public void OnExceptionRaisedInThread()
		{
			// Shows strExpString in a critical alert. RunModal blocks until the user dismisses it.
			NSAlert alert = new NSAlert
			{
				AlertStyle = NSAlertStyle.Critical,
				Icon = NSImage.ImageNamed(NSImageName.Caution),
				MessageText = strExpString
			};

			alert.RunModal();
		}

		public void OnExportComplete ()
		{
			try
			{
				ShowXButton();
				BackButton.Enabled=true;
				// The title is set before styling because the attributed title built below takes
				// its text and range length from it.
				StopButton.Title = ConstantsDll.SixThree;
				// Only mode 2 restyles the button. The background is chosen by matching
				// PRODUCTROOTDIR against three constants, and no match leaves the color unchanged.
				// The inner try lets a styling failure be logged without skipping the alert.
				if(iBKMode == 2)
				{
					try
					{
						if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.Nine)
						{
							StopButton.Cell.BackgroundColor = NSColor.FromRgb(55, 79, 117);
						}
						if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.OptionTen)
						{
							StopButton.Cell.BackgroundColor = NSColor.FromRgb(24, 91, 215);
						}
						if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.TenOne)
						{
							StopButton.Cell.BackgroundColor = NSColor.FromRgb(88, 156, 241);
						}
						NSColor Whitecolor;
						Whitecolor = NSColor.White;
						// The range spans the full title so the white foreground covers every
						// character.
						NSRange range = new NSRange(0, StopButton.Cell.Title.Length);
						NSMutableAttributedString Scriptz = new NSMutableAttributedString(StopButton.Cell.Title);
						Scriptz.AddAttribute(NSStringAttributeKey.ForegroundColor,Whitecolor, range );
						StopButton.Cell.AttributedTitle = Scriptz;
					}
					catch(Exception e)
					{
						string strMailException = string.Format(ConstantsDll.One, e);
						LogDll.WriteErrorLog (" " + strMailException + " in VC.OEC.001");
					}
				}

				Tab4ProgressBar.DoubleValue = 100;
				string strFilenam = "";
				strFilenam = ConstantsDll.strDestFilePath;
                NSAlert alert;
                // StopFlag selects the stopped-run wording and caution icon; otherwise the
                // finished wording and available icon are used.
                if (ConstantsDll.StopFlag)
                {
                    alert = new NSAlert
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = ConstantsDll.SixFour + strFilenam,
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        MessageText = ConstantsDll.MenuSixSix
                    };
                }
                else
                {
                    alert = new NSAlert
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = ConstantsDll.SixFive + strFilenam,
                        Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
                        MessageText = ConstantsDll.SixSeven
                    };
                }

				alert.AddButton("Ok");
				alert.AddButton("Cancel");

				// RunModal returns 1000 for the first added button, "Ok", and 1001 for "Cancel".
				var buttonPressed = alert.RunModal();

				// The second alert follows the first no matter which button was pressed.
				if (strProductType == ConstantsDll.Three)
				{
					NSAlert alertIMAP = new NSAlert
					{
						AlertStyle = NSAlertStyle.Informational,
						InformativeText = ConstantsDll.SixEight,
						Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
						MessageText = ConstantsDll.SevenZero
					};

					alertIMAP.RunModal();

				}
				//if pressed first button i.e "Ok"
				if (buttonPressed == 1000)
				{
					// Builds Desktop/PRODUCTROOTDIR/PRODUCTNAMEDIR/FourNine and opens it through
					// the shell only when Ok was chosen.
					string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
					path = path + "/" + ConstantsDll.PRODUCTROOTDIR + "/" + ConstantsDll.PRODUCTNAMEDIR + "/" + ConstantsDll.FourNine;
					Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
				}
                // The destination path is opened on both Ok and Cancel.
                Process.Start (new ProcessStartInfo (ConstantsDll.strDestFilePath) { UseShellExecute = true });
			}
			catch (Exception ex)
			{
				string strMailException = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog (" " + strMailException + " in VC.OEC.002");
			}
		}

		/// <summary>
		/// Matches OnExportComplete except that it always shows one caution alert with the error
		/// wording and also opens strDestFilePathTab3.
		/// </summary>
		public void OnExportCompleteInCaseOfError ()
		{
			try
			{
				ShowXButton();
				BackButton.Enabled=true;
				StopButton.Title = ConstantsDll.SixThree;
				if(iBKMode == 2)
				{
					try
					{
						if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.Nine)
						{
							StopButton.Cell.BackgroundColor = NSColor.FromRgb(55, 79, 117);
						}
						if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.OptionTen)
						{
							StopButton.Cell.BackgroundColor = NSColor.FromRgb(24, 91, 215);
						}
						if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.TenOne)
						{
							StopButton.Cell.BackgroundColor = NSColor.FromRgb(88, 156, 241);
						}
						NSColor Whitecolor;
						Whitecolor = NSColor.White;
						NSRange range = new NSRange(0, StopButton.Cell.Title.Length);
						NSMutableAttributedString Scriptz = new NSMutableAttributedString(StopButton.Cell.Title);
						Scriptz.AddAttribute(NSStringAttributeKey.ForegroundColor,Whitecolor, range );
						StopButton.Cell.AttributedTitle = Scriptz;
					}
					catch(Exception e)
					{
						string strMailException = string.Format(ConstantsDll.One, e);
						LogDll.WriteErrorLog (" " + strMailException + " in VC.OECICOE.01010140");
					}
				}

				Tab4ProgressBar.DoubleValue = 100;
				string strFilenam = "";
				strFilenam = ConstantsDll.strDestFilePath;
					
				NSAlert alert = new NSAlert
				{
					AlertStyle = NSAlertStyle.Informational,
					InformativeText = ConstantsDll.SixNine + strFilenam,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					MessageText = ConstantsDll.FiveOne
				};

				alert.AddButton("Ok");
				alert.AddButton("Cancel");

				var buttonPressed = alert.RunModal();

				if (strProductType == ConstantsDll.Three)
				{
					NSAlert alertIMAP = new NSAlert
					{
						AlertStyle = NSAlertStyle.Informational,
						InformativeText = ConstantsDll.SixEight,
						Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
						MessageText = ConstantsDll.SevenZero
					};

					alertIMAP.RunModal();

				}
				//if pressed first button i.e "Ok"
				if (buttonPressed == 1000)
				{
					string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
					path = path + "/" + ConstantsDll.PRODUCTROOTDIR + "/" + ConstantsDll.PRODUCTNAMEDIR + "/" + ConstantsDll.FourNine;
					Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
				}
				Process.Start (new ProcessStartInfo (ConstantsDll.strDestFilePath) { UseShellExecute = true });
				// Runs the open command with strDestFilePathTab3 as its single argument, after the
				// shell-opened destination.
				Process.Start ("open", new[] { strDestFilePathTab3 });
			}
			catch (Exception ex)
			{
				string strMailException = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog (" " + strMailException + " in VC.OECICOE.002");
			}
		}

		/// <summary>
		/// Unhides the indicator before starting it so the animation is visible from the first
		/// frame.
		/// </summary>
		public void Tab1ShowBusyCursor()
		{
			try
			{
				this.Tab1BusyCursor.Hidden=false;
				this.Tab1BusyCursor.StartAnimation (this);


			}
			catch(Exception ex)
			{
				string strMailException = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog (" " + strMailException + " in VC.T1SBC.001");
			}
		}
		public void Tab1HideBusyCursor()
		{
			try
			{
				// Stops the animation before hiding, the reverse of Tab1ShowBusyCursor.
				this.Tab1BusyCursor.StopAnimation (this);
				this.Tab1BusyCursor.Hidden=true;
			}
			catch(Exception ex)
			{
				string strMailException = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog (" " + strMailException + " in VC.T1HBC.001");
			}
		}
		public void ShowFirstProgressBar()
		{
			try
			{
				this.FirstProgressBar.Hidden = false;
				this.FirstProgressBar.StartAnimation (this);

			}
			catch(Exception ex)
			{
				string strMailException = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog (" " + strMailException + " in VC.SPB01");
			}
		}
		public void HideFirstProgressBar()
		{
			try
			{
				this.FirstProgressBar.StopAnimation (this);
				this.FirstProgressBar.Hidden = true;
			}
			catch(Exception ex)
			{
				string strMailException = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog (" " + strMailException + " in VC.HPB01");
			}
		}

		/// <summary>
		/// Must run before a new export starts. UpdateExportStatus reads the count lists by
		/// position, so entries left over from a previous run would pair file names with the wrong
		/// counts.
		/// </summary>
		public void ThreadInitializaion()
		{
			try
			{
				ConstantsDll.iFileCount=0;
				iFileCountForDispaly=0;
				ConstantsDll.TotMailCountList.Clear();
				ConstantsDll.TotExportedCountList.Clear();
				ConstantsDll.TotDupCountList.Clear();
				ExportedStatusList.Clear();
				ConstantsDll.iTotalMailCount=0;
				ConstantsDll.iExportedMailCount=0;
				IMAPAppendAlertReturnFlag=0;
				SkipFile=false;
				// The MD5 set is cleared with the counters, so entries recorded in a previous run
				// do not carry over into the next one.
				strMD5EMLS.Clear();

			}
			catch(Exception ex)
			{
				string strMailException = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog (" " + strMailException + " in VC.TI01" );
			}
		}
	}
}
