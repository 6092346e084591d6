/*
 * Runs the main window of a mailbox export app through its view lifecycle. On load it builds the
 * root node for the tab-2 table, makes Tab4Table stretch with its scroll view, and wires footer
 * buttons that it finds by their titles. On each appearance it resets the tab controls, reads and
 * checks the licence, and sets the window title and option checkboxes to match. ViewDidAppear
 * enforces a minimum content size, installs a window delegate that confirms closing and triggers
 * column refits, and adds a frame-change observer; Dispose removes the delegate and observer
 * again. exitFlag, set by the close alert, makes ViewWillDisappear kill the process, while
 * downButton makes the next ViewWillAppear skip re-initialisation.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using Foundation;
using AppKit;
using ObjCRuntime;
using Aspose.Email.Storage.Mbox;
using System.Diagnostics;
using CoreGraphics;

namespace MacMBoxExport
{
	[Register ("ViewController")]
	public partial class ViewController : NSViewController
	{
		/// <summary>
		/// Does no setup of its own; all setup happens in the lifecycle overrides below.
		/// </summary>
		public ViewController (IntPtr handle) : base (handle)
		{
		}

		public override void ViewDidAppear()
		{
			base.ViewDidAppear();
			// Until the view sits in a window there is no window to size or delegate, so nothing
			// is done; a later appearance does the work.
			if (View?.Window == null)
				return;

			try
			{
				// Content must be at least 734 by 595 points. Only the short side grows: a 700 by
				// 600 content area becomes 734 by 600.
				var minContentSize = new CGSize(734f, 595f);
				View.Window.ContentMinSize = minContentSize;
				// Converts the outer frame to the content area, without the title bar, so it can
				// be compared with ContentMinSize.
				var contentRect = View.Window.ContentRectFor(View.Window.Frame);
				if (contentRect.Width < minContentSize.Width || contentRect.Height < minContentSize.Height)
				{
					View.Window.SetContentSize(new CGSize(
						contentRect.Width < minContentSize.Width ? minContentSize.Width : contentRect.Width,
						contentRect.Height < minContentSize.Height ? minContentSize.Height : contentRect.Height));
				}
			}
			catch (Exception MinSize)
			{
				// A failure here is only logged, so the delegate and resize observer below are
				// still attached.
				Log.WriteErrorLog(" " + MinSize + " in VC.VDA.MIN");
			}

			// The window's existing delegate is kept so DetachWindowDelegate can put it back when
			// this controller is disposed. On a later appearance it is already this controller's
			// own, so it is not kept again.
			_attachedWindow = View.Window;
			if (_attachedWindow.Delegate != _windowDelegate)
				_previousDelegate = _attachedWindow.Delegate;
			// A new delegate is built on each appearance. The first callback answers the close
			// prompt and the second runs on window resize.
			_windowDelegate = new MyWindowDelegate(() =>
			{
				var alert = new NSAlert
				{
					MessageText = "Exit Application",
					InformativeText = "Are you sure, you want to exit the application?",
					AlertStyle = NSAlertStyle.Critical,
					Icon = NSImage.ImageNamed("NSCriticalAlertTemplate")
				};
				// Buttons are added in order, so "No" is the first button and RunModal returns
				// 1000 for it; every other result counts as "Yes".
				alert.AddButton("No");
				alert.AddButton("Yes");
				nint result = alert.RunModal();
				if (result == 1000)//Cancel button
				{
					// Choosing "No" leaves exitFlag false, so ViewWillDisappear does not kill the
					// process.
					exitFlag = false;
					return false;
				}
				else
				{
					// exitFlag lets ViewWillDisappear end the process once the window goes away.
					exitFlag = true;
					return true;
				}
			}, () =>
			{
				// Window resizes only queue a Tab 4 column refit; ScheduleTab4ColumnResize merges
				// repeated calls.
				ScheduleTab4ColumnResize();
			});

			_attachedWindow.Delegate = _windowDelegate;
			// AttachTab4ResizeHandler returns at once if an observer already exists, so repeated
			// appearances never add a second one.
			AttachTab4ResizeHandler();
			// Queues a first refit so the columns fill the table when it is first shown.
			ScheduleTab4ColumnResize();
		}

		public override void ViewWillDisappear()
		{
			base.ViewWillDisappear();

			if (exitFlag)
			{
				// Kill ends the process at once, without any further cleanup, and only after the
				// user confirmed exit.
				Process.GetCurrentProcess().Kill();
			}

			// Marks that the view went away without exiting, so the next ViewWillAppear returns
			// early and keeps the user's control state.
			downButton = true;
		}

		/// <summary>
		/// Undoes what ViewDidAppear and AttachTab4ResizeHandler set up, and can be called again
		/// safely, because each part is cleared once removed.
		/// </summary>
		private void DetachWindowDelegate()
		{
			if (tab4ScrollFrameObserver != null)
			{
				// The observer token from AttachTab4ResizeHandler is needed here; without removing
				// it, frame changes would keep calling into this controller.
				NSNotificationCenter.DefaultCenter.RemoveObserver(tab4ScrollFrameObserver);
				tab4ScrollFrameObserver = null;
			}

			if (_attachedWindow != null)
			{
				// The delegate that was in place before, null if there was none, goes back on the
				// window so it no longer points at this controller's delegate.
				_attachedWindow.Delegate = _previousDelegate;
				_attachedWindow = null;
			}
			_windowDelegate = null;
		}

		protected override void Dispose(bool disposing)
		{
			// Detaches before the base dispose, for both values of disposing.
			DetachWindowDelegate();
			base.Dispose(disposing);
		}

		public List<string> inputList = new List<string>();
		private Tab1TableDataSource Tab1DataSourceObj;
		private Tab4TableDataSource Tab4DataSourceObj;
		public List<string> inputListTab2 = new List<string>();//List for 2nd tab files
		public List<string> inputListFinGTakeName = new List<string>();//List for GTake name comparison 2nd tab files
		public List<string> ExportedStatusList = new List<string>();//Exported or not Status List for 2nd tab files
		public List<string> RootFolder = new List<string>();//List of Root folder of each input files
		public List<string> Tfolder = new List<string>();//List of Tfolder of each input files
		/// <summary>
		/// One writer per entry in the per-file lists; nothing shown here adds to it.
		/// </summary>
		public List<MboxrdStorageWriter> RootFolderWriter = new List<MboxrdStorageWriter>();
		public List<string> inputListFinRoot = new List<string>();//List for Root of 2nd tab input files
		public List<string> inputListFinFlag = new List<string>();//List for Flag of 2nd tab input files
		public List<int> inputListFinGTakeFlag = new List<int>();//List for GTake Flag of 2nd tab input files
		public List<bool> inputListFinFlagInt = new List<bool>();//List for Bool Flag(=false) of 2nd tab input files
		public List<string> inputListFullDirPath = new List<string>();//List for FullDir name of each input file
		public List<string> inputListFilePath = new List<string>();//List for FileNames of each input file
		public List<string> inputOSTFilesList = new List<string>();//List for input OST files
		public List<string> strMD5EMLS = new List<string>();
		private int iTotFailedEmailsCount = 0;
		double FileProgress = 0;
		int SelectedNamingCon = 0;
		int iSelectedCheckBox3Val = 0;
		long lPSTFileSplitSize;
		int iFileCountForDispaly = 0;
		string strProductType;
		string strDestFilePathTab3;
		string strExpString;
		int iProgressFlag = 0;     //added on july 15 to change NSProgressIndicator1 progress style to Indeterminate when necessary
		bool downButton = false;
		int IMAPAppendAlertReturnFlag = 0;
		bool SkipFile = false;
		string strDestFilePathForDisplay;
		private int Tab2StopFlag;
		private string Tab2StatusUpdateStr;
		protected Node nodeTree;
		private Tab2TableDataSource Tab2DataSourceObj;
		private bool bDefaultFolder;
		private string strIMAPCurPath;
		private bool bDateFlag;
		private int iBKMode;
		private bool bFlagG;
		private bool bSingleCSV;

		/// <summary>
		/// Reset to false on every ViewWillAppear and set only by the close confirmation in
		/// ViewDidAppear.
		/// </summary>
		private bool exitFlag = false;//for closing the application, when user click on close button without stoping

		/// <summary>
		/// Filled in initFunc with fifteen extensions, each with a leading dot.
		/// </summary>
		private string[] strListExt; //added on jan 15, 2021

		private int dupCount;

		/// <summary>
		/// The delegate this controller put on _attachedWindow, kept so DetachWindowDelegate can
		/// tell whether it is still attached.
		/// </summary>
		private MyWindowDelegate _windowDelegate;
		private NSWindow _attachedWindow;
		private INSWindowDelegate _previousDelegate;

		private NSTextField timerLabel;
		System.Threading.Timer _timer;
		private NSButton bButton1, bButton2, hButton, aButton, buyButton, sButton;
		private string fileNameCon;
		/// <summary>
		/// Token from NSNotificationCenter for the Tab 4 scroll view frame observer; non-null means
		/// it is attached.
		/// </summary>
		private NSObject tab4ScrollFrameObserver;
		/// <summary>
		/// Width last used for a Tab 4 refit; starting at 0 makes the first positive width always
		/// cause a refit.
		/// </summary>
		private nfloat tab4LastAvailableWidth = 0;
		/// <summary>
		/// True while a refit is queued on the main thread, so later requests don't queue another.
		/// </summary>
		private bool tab4ResizePending = false;
		private bool _licenseFetchInProgress = false;
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// Default mode 1 stays in place when the appearance name matches neither constant, and
			// in that case ConstantsDll.iBKModeG is not changed.
			iBKMode = 1;
			try
			{
				NSAppearance viewForappearance = View.GetEffectiveAppearance();
				// Each match sets both the local iBKMode and the shared ConstantsDll.iBKModeG, so
				// other code reads the same mode.
				if (viewForappearance.Name == ConstantsDll.ThreeOne)
				{
					iBKMode = 2;
					ConstantsDll.iBKModeG = 2;
				}
				if (viewForappearance.Name == ConstantsDll.ThreeTwo)
				{
					iBKMode = 1;
					ConstantsDll.iBKModeG = 1;
				}
			}
			catch (Exception ex)
			{
				string ins = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + ins + " in VC.AFN01");
			}
			try
			{
				// In mode 2 both product name labels are drawn in white.
				if (iBKMode == 2)      //changed as on 19 may 2020
				{
					try
					{
						ProdNameLabelText1.TextColor = NSColor.White;
						ProdNameLabelText2.TextColor = NSColor.White;
					}
					catch (Exception ex)
					{
						string ins = string.Format(ConstantsDll.One, ex);
						LogDll.WriteErrorLog(" " + ins + " in VC.AFN02");
					}
				}

			}
			catch (Exception ex)
			{
				string ins = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + ins + " in VC.AFN03");
			}

			try
			{
				// The data source and the table delegate share one Tab2TableDataSource object, so
				// both see the same rows.
				Tab2DataSourceObj = new Tab2TableDataSource(nodeTree);
				Tab2Table.DataSource = Tab2DataSourceObj;
				Tab2Table.Delegate = new Tab2TableDelegate(Tab2DataSourceObj);
			}
			catch (Exception ex)
			{
				string ins = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + ins + " in VC.AFN05");
			}

		}

		public override void ViewWillAppear()
		{
			base.ViewWillAppear();
			// Clears any exit request left from an earlier close prompt.
			exitFlag = false;

			try
			{
				try
				{
					// Each licence step has its own empty catch, so a failure in one still lets
					// the next run; if construction fails, the later calls fall into their
					// catches.
					Constants.class1Obj = new Class1();
				}

				catch { }

				try
				{
					Constants.class1Obj.ReadEncodedLic();
				}

				catch { }

				try
				{
					Constants.class1Obj.threenine();    //To get ProductType and Licenese message on startup in API case
				}
				catch { }

				// After a return set up by ViewWillDisappear, only the licence object is
				// refreshed; controls and licence state keep their values.
				if (downButton) //To work tabpage DidselectItem func only when user select and return to main page
				{
					downButton = false;
					return;
				}

				try
				{
					SDate.RemoveAllItems();
					SMonth.RemoveAllItems();
					SYear.RemoveAllItems();
					SDate.AddItems(ConstantsDll.sDateDll);
					SMonth.AddItems(ConstantsDll.sMonthDll);
					SYear.AddItems(ConstantsDll.sYearDll);
					SYear.PreferredEdge = NSRectEdge.MaxXEdge;
					DateTime _StartDateTime = DateTime.Now;
					// Months are chosen by index (March is month 3, so index 2), while day and
					// year are chosen by item title.
					SMonth.SelectItem((int)_StartDateTime.Month - 1);
					SDate.SelectItem(_StartDateTime.Day.ToString());
					SYear.SelectItem(_StartDateTime.Year.ToString());
				}
				catch (Exception ex)
				{
					string ins = string.Format(ConstantsDll.One, ex);
					LogDll.WriteErrorLog(" " + ins + " in VWA01");
				}
				try
				{
					EDate.RemoveAllItems();
					EMonth.RemoveAllItems();
					EYear.RemoveAllItems();
					EDate.AddItems(ConstantsDll.sDateDll);
					EMonth.AddItems(ConstantsDll.sMonthDll);
					EYear.AddItems(ConstantsDll.sYearDll);
					EYear.PreferredEdge = NSRectEdge.MaxXEdge;
					DateTime _EndDateTime = DateTime.Now;
					// The end date pickers get the same lists and also start at today.
					EMonth.SelectItem((int)_EndDateTime.Month - 1);
					EDate.SelectItem(_EndDateTime.Day.ToString());
					EYear.SelectItem(_EndDateTime.Year.ToString());
				}
				catch (Exception ex)
				{
					string ins = string.Format(ConstantsDll.One, ex);
					LogDll.WriteErrorLog(" " + ins + " in VWA02");
				}

				// initFunc resets every tab's controls before the licence decides which options
				// are enabled.
				initFunc();
				ProdNameLabelText1.StringValue = ConstantsDll.PRODUCTNAMEFORIMAGE1;
				ProdNameLabelText2.StringValue = ConstantsDll.PRODUCTNAMEFORIMAGE2;

				// A nonzero return from reading the config file drops the product type to
				// ConstantsDll.Three in the shared and local fields.
				if (Constants.class1Obj.ReadLicFromConfigFile(ref ConstantsDll.strProdTypeG, ref ConstantsDll.strEmailG, ref ConstantsDll.strLicG) != 0)
				{
					ConstantsDll.strProdTypeG = ConstantsDll.Three;
					strProductType = ConstantsDll.Three;
				}
				// strProductType always ends up equal to the shared value, which the checks below
				// may still change.
				strProductType = ConstantsDll.strProdTypeG;
				// For this licence type the licence is verified offline. Any result other than
				// Valid falls back to trial.
				if (ConstantsDll.strProdTypeG != "" + ConstantsDll.Three + "" && ConstantsDll.LabelText == ConstantsDll.NINE24)
				{
					string strFetchMsgTab1;
					if (ActivateLicDlg.VerifyOfflineLicence(out strFetchMsgTab1) != ActivateLicDlg.OfflineLicenceState.Valid)
					{
						ConstantsDll.strProdTypeG = ConstantsDll.Three;
						strProductType = ConstantsDll.Three;
					}
				}
				else if (ConstantsDll.strProdTypeG != ConstantsDll.Three)
				{
					int iResult = 0;

					try
					{
						ProcessStartInfo pro = new ProcessStartInfo();
						pro.CreateNoWindow = false;
						pro.UseShellExecute = false;
						pro.WindowStyle = ProcessWindowStyle.Hidden;
						pro.RedirectStandardOutput = true;
						string fileName = ConstantsDll.efl;
						pro.FileName = fileName;
						System.IO.File.Exists(pro.FileName);
						string strArg = ConstantsDll.Four;
						strArg = strArg + " " + ConstantsDll.strEmailG + " " + ConstantsDll.strLicG + " " + ConstantsDll.PRODUCTNAMEDIR;
						pro.Arguments = strArg;

						using (Process process = Process.Start(pro))
						{
							// Reading all of standard output before WaitForExit keeps the child
							// from blocking on a full pipe while this thread waits.
							string strFPR = process.StandardOutput.ReadToEnd().Trim();
							process.WaitForExit();
							iResult = process.ExitCode;
						}
					}
					catch (Exception ex)
					{
						string ins = string.Format(ConstantsDll.One, ex);
						LogDll.WriteErrorLog(" " + ins + " in VC.VWA03");
					}

					// A nonzero exit code calls ActivateLic with the arguments 1, two empty
					// strings and 0, then drops the product type to ConstantsDll.Three.
					if (iResult != 0)
					{
						try
						{
							Constants.class1Obj.ActivateLic(1, "", "", 0);
						}
						catch { }
						ConstantsDll.strProdTypeG = ConstantsDll.Three;
						strProductType = ConstantsDll.Three;
					}
				}
				// The final product type picks one of three control layouts; any value other than
				// Four or Five gets the trial layout with the activation button shown.
				if (strProductType == ConstantsDll.Four)//Standard Product
				{
					ActLic.Enabled = false;
					ActLic.Hidden = true;
					SetWindowTitle(ConstantsDll.STANDARD_PRODUCTNAME);
					CheckPDF1.Enabled = false;
					CheckPDF1Text1.Enabled = false;
					CheckPDF1Text2.Enabled = false;
					CheckPDF2.Enabled = true;
					CheckPDF1.State = 0;
					CheckPDF2.State = NSCellStateValue.Off;
				}
				else if (strProductType == ConstantsDll.Five)//Pro Product
				{
					ActLic.Enabled = false;
					ActLic.Hidden = true;
					SetWindowTitle(ConstantsDll.PRO_PRODUCTNAME);
					CheckPDF1.Enabled = true;
					CheckPDF2.Enabled = true;
					CheckPDF1.State = NSCellStateValue.On;
					CheckPDF2.State = NSCellStateValue.On;
					// Both checkbox flags are set in ConstantsDll as well, since other code reads
					// them there rather than from the buttons.
					ConstantsDll.bSelectedChcekBox1Val = true;
					ConstantsDll.bSelectedChcekBox2Val = true;
					ProSettingText.Hidden = true;
					Tab3ProSet.Enabled = false;
					Tab3Check2ProFlag1.Hidden = true;
				}
				else//Trail state
				{
					ActLic.Enabled = true;
					ActLic.Hidden = false;
					SetWindowTitle(ConstantsDll.PRODUCTNAMEDEMO);
					CheckPDF1.Enabled = true;
					CheckPDF2.Enabled = true;
					CheckPDF1.State = NSCellStateValue.Off;
					CheckPDF2.State = NSCellStateValue.Off;
				}
				try
				{
					// Radio pair: R is on, A is off, and ConstantsDll.iDateType 0 goes with R
					// being selected.
					DateTypeR.State = NSCellStateValue.On;
					DateTypeA.State = NSCellStateValue.Off;
					ConstantsDll.iDateType = 0;
				}
				catch (Exception ex)
				{
					string strFetchDateType = String.Format("{0} exception caught", ex);
					Log.WriteErrorLog(" " + strFetchDateType + " in VC.VWA.001");
				}
			}
			catch (Exception ex)
			{
				string ins = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + ins + " in VWA04");
				// If anything above throws, the activation button is shown so a licence can still
				// be entered.
				ActLic.Enabled = true;
				ActLic.Hidden = false;
			}
		}

		/// <summary>
		/// Puts every tab's controls and counters back to their starting state; called from
		/// ViewWillAppear before the licence layout is applied.
		/// </summary>
		public void initFunc()
		{
			try
			{
				try
				{
					Tab31SubSText.Enabled = false;
					Tab31ToSText.Enabled = false;
					Tab31FromSText.Enabled = false;
					Tab31FromS.State = NSCellStateValue.Off;
					Tab31ToS.State = NSCellStateValue.Off;
					Tab31SubS.State = NSCellStateValue.Off;
					Tab31Date.State = NSCellStateValue.Off;
					// States are set first and the click handlers then run with this as sender, so
					// controls that depend on these checkboxes follow the new Off state.
					Tab31DateClick(this);

					Tab31MainSettingS.State = NSCellStateValue.Off;
					Tab31MainSettingSClick(this);
				}
				catch (Exception exTxt)
				{
					string strEx = String.Format("{0} exception caught", exTxt);
					Log.WriteErrorLog(" " + strEx + " in VC.I0101");
				}

				try
				{
					ConstantsDll.Tab31Flag = false;
					ConstantsDll.Tab31FromFlag = false;
					ConstantsDll.Tab31ToFlag = false;
					ConstantsDll.Tab31CcFlag = false;
					ConstantsDll.Tab31SubFlag = false;
					ConstantsDll.Tab31BodyFlag = false;
					ConstantsDll.Tab31AttFlag = false;
					ConstantsDll.Tab31TimeFlag = false;
					Tab31MainSetting.State = NSCellStateValue.Off;
					Tab31From.State = NSCellStateValue.Off;
					Tab31To.State = NSCellStateValue.Off;
					Tab31Cc.State = NSCellStateValue.Off;
					Tab31Sub.State = NSCellStateValue.Off;
					Tab31Body.State = NSCellStateValue.Off;
					Tab31Att.State = NSCellStateValue.Off;
					Tab31Time.State = NSCellStateValue.Off;
					// The shared ConstantsDll flags are cleared together with their checkboxes, so
					// code reading either one sees the same state.
					Tab31MainSettingClick(this);
				}
				catch (Exception exTxt)
				{
					string strEx = String.Format("{0} exception caught", exTxt);
					Log.WriteErrorLog(" " + strEx + " in VC.I03");
				}
				strListExt = new string[] { ".jpg", ".gif", ".tiff", ".png", ".bmp", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".rtf", ".html", ".txt", ".pdf" };   //added on jan 15 2021

				try
				{
					ExImage.Hidden = true;                  //Changed on June 29 2020
					ExImageLabel.Hidden = true;                   //Changed on June 29 2020
					ConstantsDll.bExImage = false;          //Changed on June 29 2020
					// The image option is hidden and its flag is false, even though the checkbox
					// itself is left on.
					ExImage.State = NSCellStateValue.On;    //Changed on June 29 2020
				}
				catch { }

				try
				{
					Tab2StopFlag = 0;
					Tab2StatusUpdateStr = "";
				}
				catch (Exception ex)
				{
					string ins = string.Format(ConstantsDll.One, ex);
					LogDll.WriteErrorLog(" " + ins + " in Init0101");
				}

				try
				{
					bDefaultFolder = false;
				}
				catch (Exception ex)
				{
					string ins = string.Format(ConstantsDll.One, ex);
					LogDll.WriteErrorLog(" " + ins + " in Init00102");
				}

				SkipFile = false;   //Added 30-11-2020
				try
				{
					// The item order gives the index; item 0 is selected here and
					// SelectedNamingCon is reset to 0 below.
					PopupNameCon.RemoveAllItems();
					PopupNameCon.AddItem("Subject + Date (dd-mm-yyyy)");
					PopupNameCon.AddItem("From + Subject + Date (yyyy-mm-dd)");
					PopupNameCon.AddItem("From + Subject + Date (dd-mm-yyyy)");
					PopupNameCon.AddItem("Date (dd-mm-yyyy) + From + Subject");
					PopupNameCon.AddItem("Date (yyyy-mm-dd hh-mm-ss) + From + Subject");
					PopupNameCon.AddItem("Date (yyyy-mm-dd hh-mm)");
					PopupNameCon.AddItem("Date (yyyy-mm-dd hh-mm-ss)");
					PopupNameCon.AddItem("From + Date(yyyy-mm-dd-hhmm)");
					PopupNameCon.AddItem("Date (mm-dd-yyyy) + Subject + From");
					PopupNameCon.AddItem("Date(yyyy-mm-dd) + From + Subject");
					PopupNameCon.AddItem("Auto Increment");
					PopupNameCon.SelectItem(0);
				}
				catch (Exception ex)
				{
					string ins = string.Format(ConstantsDll.One, ex);
					LogDll.WriteErrorLog(" " + ins + " in init2");
				}

				string fullFldrPath = "";
				try
				{
					fullFldrPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
					// The output folder is Desktop/PRODUCTROOTDIR/PRODUCTNAMEDIR; CreateDirectory
					// also makes the intermediate folder when it is absent.
					fullFldrPath = fullFldrPath + "/" + ConstantsDll.PRODUCTROOTDIR + "/" + ConstantsDll.PRODUCTNAMEDIR;
					if (!Directory.Exists(fullFldrPath))
					{
						Directory.CreateDirectory(fullFldrPath);
					}
				}
				catch (Exception ex)
				{
					string ins = string.Format(ConstantsDll.One, ex);
					LogDll.WriteErrorLog(" " + ins + " in init5");
				}
				try
				{
					// With the date range off, all six pickers are disabled and their labels shown
					// in light gray.
					DateRange.State = NSCellStateValue.Off;
					SMonth.Enabled = false;
					EMonth.Enabled = false;
					SDate.Enabled = false;
					EDate.Enabled = false;
					SYear.Enabled = false;
					EYear.Enabled = false;
				}
				catch (Exception ex)
				{
					string ins = string.Format(ConstantsDll.One, ex);
					LogDll.WriteErrorLog(" " + ins + " in VC.In001");
				}

				try
				{
					bDateFlag = false;
					SDLabel.TextColor = NSColor.LightGray;
					EDLabel.TextColor = NSColor.LightGray;
				}
				catch (Exception ex)
				{
					string ins = string.Format(ConstantsDll.One, ex);
					LogDll.WriteErrorLog(" " + ins + " in VC.In002");
				}

				try
				{
					bSingleCSV = false;
				}
				catch (Exception ex)
				{
					string ins = string.Format(ConstantsDll.One, ex);
					LogDll.WriteErrorLog(" " + ins + " in init6");
				}

				try
				{
					BackButton.Enabled = false;
					BackButton.Hidden = true;
					StopButton.Hidden = true;
					ConstantsDll.StopFlag = false;
				}
				catch (Exception ex)
				{
					string ins = string.Format(ConstantsDll.One, ex);
					LogDll.WriteErrorLog(" " + ins + " in init7");
				}

				try
				{
					// Fresh data source objects are made on each call, which drops Tab 1 and Tab 4
					// rows from earlier runs; selecting item 0 returns to the first tab.
					Tab1DataSourceObj = new Tab1TableDataSource();
					Tab4DataSourceObj = new Tab4TableDataSource();
					var tab1 = TabView.Item(0);
					TabView.Select(tab1);
				}
				catch (Exception ex)
				{
					string ins = string.Format(ConstantsDll.One, ex);
					LogDll.WriteErrorLog(" " + ins + " in init8");
				}
				FirstProgressBar.Hidden = true;
				Tab1BusyCursor.Hidden = true;
				ConstantsDll.ProgressValue = 0.0;
				FileProgress = 0.0;
				ConstantsDll.iFileCount = 0;
				SelectedNamingCon = 0;
				ConstantsDll.bSelectedChcekBox1Val = true;
				iFileCountForDispaly = 0;
				// Overall and intermediate progress start from 0.0 together, and the progress bar
				// is hidden until a run starts.
				ConstantsDll.IntermediateProgressValue = 0.0;
				ConstantsDll.IntermediateProgress = 0.0;

				// The destination field and strDestFilePathTab3 both start at the Desktop folder.
				DestPathField.StringValue = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
				strDestFilePathTab3 = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

				strExpString = " ";
				ConstantsDll.bSelectedChcekBox2Val = false;

				downButton = false;//Modified on May 23 2020
			}
			catch (Exception ex)
			{
				string ins = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + ins + " in init9");
			}
		}

		/// <summary>
		/// Depth-first search for the first NSTextField whose text matches label, ignoring case;
		/// returns null if none matches or view is null.
		/// </summary>
		public static NSTextField FindLabel(NSView view, string label)
		{
			if (view == null)
			{
				return null;
			}

			var textField = view as NSTextField;
			if (textField != null && string.Equals(textField.StringValue, label, StringComparison.OrdinalIgnoreCase))
			{
				return textField;
			}

			var tabView = view as NSTabView;
			if (tabView != null)
			{
				// Tab views are searched through each item's View, so labels on tabs that are not
				// currently shown are found too.
				foreach (NSTabViewItem tabItem in tabView.Items)
				{
					NSTextField match = FindLabel(tabItem.View, label);
					if (match != null)
					{
						return match;
					}
				}

				return null;
			}

			foreach (var subview in view.Subviews)
			{
				var match = FindLabel(subview, label);
				if (match != null)
				{
					return match;
				}
			}

			return null;
		}

		/// <summary>
		/// Same search as FindLabel, but it matches an NSButton's Title instead of a text field's
		/// value.
		/// </summary>
		public static NSButton FindButton(NSView view, string label)
		{
			if (view == null)
			{
				return null;
			}

			var button = view as NSButton;
			if (button != null && string.Equals(button.Title, label, StringComparison.OrdinalIgnoreCase))
			{
				return button;
			}

			var tabView = view as NSTabView;
			if (tabView != null)
			{
				foreach (NSTabViewItem tabItem in tabView.Items)
				{
					// Searches each tab item's view in order and stops at the first match.
					NSButton match = FindButton(tabItem.View, label);
					if (match != null)
					{
						return match;
					}
				}

				return null;
			}

			foreach (var subview in view.Subviews)
			{
				var match = FindButton(subview, label);
				if (match != null)
				{
					return match;
				}
			}

			return null;
		}

		public override void ViewDidLoad()
		{
			try
			{
				// The root node has no parent, State 2, and is built before base.ViewDidLoad.
				nodeTree = new Node("Root", "Root", " ", 101, 0, 0, false, "", 1, "");
				nodeTree.Parent = null;
				nodeTree.State = 2;

				base.ViewDidLoad();
				// Tab4Table gets its resize rules here; AttachTab4ResizeHandler later adds the
				// observer that refits its columns.
				ConfigureResizableHeaderAndFooter();
				ConfigureResizableTable(Tab4Table);
			}
			catch (Exception ex)
			{
				string ins = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + ins + " in ViewDidLoad func");
			}

			try
			{
				// The timer label is found only by its starting text, so this must run while it
				// still shows "00:00:00".
				timerLabel = FindLabel(View, "00:00:00");
			}
			catch { }

			try
			{
				// The title is a single space; the first button in the search with that title gets
				// the handler.
				bButton1 = FindButton(View, " ");
				if (bButton1 != null)
					bButton1.Activated += bButton1_Activated;
			}
			catch { }

			try
			{
				// Each lookup has its own try, and a handler is hooked up only when a button with
				// that title exists.
				bButton2 = FindButton(View, "Reports");
				if (bButton2 != null)
					bButton2.Activated += bButton2_Activated;
			}
			catch { }

			try
			{
				hButton = FindButton(View, "Help");
				if (hButton != null)
					hButton.Activated += hButton_Activated;		
			}
			catch { }

			try
			{
				aButton = FindButton(View, "About us");
				if (aButton != null)
					aButton.Activated += aButton_Activated;
			}
			catch { }

			try
			{
				buyButton = FindButton(View, "Buy");
				if (buyButton != null)
					buyButton.Activated += buyButton_Activated;
			}
			catch { }

			try
			{
				sButton = FindButton(View, "Support");
				if (sButton != null)
					sButton.Activated += sButton_Activated;
			}
			catch { }
		}

		/// <summary>
		/// Makes the table, its scroll view and its clip view grow with the window, and lets every
		/// column be resized both automatically and by the user.
		/// </summary>
		private static void ConfigureResizableTable(NSTableView table)
		{
			if (table == null)
			{
				return;
			}

			table.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

			if (table.EnclosingScrollView != null)
			{
				table.EnclosingScrollView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
				table.EnclosingScrollView.ContentView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			}

			table.ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Uniform;
			table.AllowsColumnResizing = true;
			foreach (NSTableColumn column in table.TableColumns())
			{
				column.ResizingMask = NSTableColumnResizing.AutoresizingMask | NSTableColumnResizing.UserResizingMask;
				// Removing the width cap lets ResizeTab4ColumnsToFit widen columns without being
				// clamped by MaxWidth.
				column.MaxWidth = nfloat.MaxValue;
			}
		}

		/// <summary>
		/// Spreads the clip view width over the Tab 4 columns in proportion to their current
		/// widths, after subtracting intercell spacing.
		/// </summary>
		private void ResizeTab4ColumnsToFit()
		{
			if (Tab4Table == null || Tab4Table.EnclosingScrollView == null)
			{
				return;
			}

			NSClipView contentView = Tab4Table.EnclosingScrollView.ContentView;
			NSTableColumn[] columns = Tab4Table.TableColumns();
			if (contentView == null || columns == null || columns.Length == 0)
			{
				return;
			}

			nfloat availableWidth = contentView.Bounds.Width;
			// Changes under half a point are ignored, so the refit's own frame update doesn't keep
			// causing new refits.
			if (availableWidth <= 0 || Math.Abs(availableWidth - tab4LastAvailableWidth) < 0.5f)
			{
				return;
			}

			// Example: width 600, three columns, spacing 3 gives 6 points of spacing and a target
			// of 594; widths 100, 200, 100 become 148.5, 297 and 148.5.
			nfloat spacingWidth = Tab4Table.IntercellSpacing.Width * Math.Max(0, columns.Length - 1);
			nfloat targetColumnWidth = availableWidth - spacingWidth;
			nfloat currentColumnWidth = 0;
			foreach (NSTableColumn column in columns)
			{
				currentColumnWidth += column.Width;
			}

			if (targetColumnWidth <= 0 || currentColumnWidth <= 0)
			{
				return;
			}

			nfloat allocatedWidth = 0;
			for (int i = 0; i < columns.Length; i++)
			{
				NSTableColumn column = columns[i];
				// The last column takes whatever is left, so rounding in the earlier shares does
				// not leave a gap at the right edge.
				nfloat newWidth = i == columns.Length - 1
					? targetColumnWidth - allocatedWidth
					: (targetColumnWidth * column.Width / currentColumnWidth);

				// Clamping to a column's minimum or maximum can make the total differ from the
				// target; the leftover still goes to the last column.
				if (newWidth < column.MinWidth)
				{
					newWidth = column.MinWidth;
				}

				if (column.MaxWidth > 0 && newWidth > column.MaxWidth)
				{
					newWidth = column.MaxWidth;
				}

				column.Width = newWidth;
				allocatedWidth += newWidth;
			}

			// The table frame is set to the clip width and Tile lays out the header and columns
			// again at the new widths.
			Tab4Table.SetFrameSize(new CGSize(availableWidth, Tab4Table.Frame.Height));
			Tab4Table.Tile();
			// The width is stored only after a full refit, so early returns above allow a retry at
			// the same width.
			tab4LastAvailableWidth = availableWidth;
		}

		/// <summary>
		/// Merges refit requests: while one is queued, further calls return at once.
		/// </summary>
		private void ScheduleTab4ColumnResize()
		{
			if (tab4ResizePending)
			{
				return;
			}

			tab4ResizePending = true;
			// Runs on the main thread's queue; the flag is cleared first so a resize during the
			// refit can queue another one.
			BeginInvokeOnMainThread(() =>
			{
				tab4ResizePending = false;
				ResizeTab4ColumnsToFit();
			});
		}

		/// <summary>
		/// Attaches at most one observer per controller; DetachWindowDelegate removes it and clears
		/// the token.
		/// </summary>
		private void AttachTab4ResizeHandler()
		{
			NSScrollView scrollView = Tab4Table?.EnclosingScrollView;
			if (scrollView == null || tab4ScrollFrameObserver != null)
			{
				return;
			}

			// The scroll view posts frame-change notifications only after this is set.
			scrollView.PostsFrameChangedNotifications = true;
			// The observer listens only to this scroll view, and its token is kept so
			// DetachWindowDelegate can remove it.
			tab4ScrollFrameObserver = NSNotificationCenter.DefaultCenter.AddObserver(
				NSView.FrameChangedNotification,
				(notification) => ScheduleTab4ColumnResize(),
				scrollView
			);
		}
	}
}
