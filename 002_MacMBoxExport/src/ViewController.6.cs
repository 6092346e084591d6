/*
 * Drives a wizard of tabs for exporting mbox data and keeps its date popups consistent. Tab1
 * collects mbox files and folders into inputList and the Tab1 table, with the two lists kept
 * aligned by index. Next then runs a background scan, gathers the items chosen on Tab2 into
 * ConstantsDll.inputListFin, checks the destination on Tab3 and the filter settings on Tab31, and
 * finally starts ThreadRunFunc on a new thread. Settings pass to the run through ConstantsDll
 * statics, and the stop buttons set Tab2StopFlag or ConstantsDll.StopFlag only after the user
 * confirms. The year, month and day popups of the S and E date ranges clamp the selected day
 * whenever one of the three changes.
 */
using System;
using AppKit;
using System.ComponentModel;
using Aspose.Email.Mime;
using Aspose.Email.Mapi;
using Aspose.Email.Mail;
using Aspose.Email.Clients;
using System.Net.Mail;

using System.IO;
using System.Threading;
using Aspose.Email.Clients.Exchange.WebService.Meeting;
using Syncfusion.XlsIO.Implementation;
using Foundation;
using static Aspose.Email.Clients.Exchange.WebService.Meeting.Invitation;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Drawing;


namespace MacMBoxExport
{
    // This View Controller Class contains the elements of all the tabs
    // Each and every tab has its own event handler GUI file load functions
    // And many other helper functions

    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Keeps the E day popup valid when the E year changes. The day is clamped only while the E
        /// month title equals ConstantsDll.LabelTenNineteen, and the limit depends on whether the
        /// year passes the divisibility test below. Any parse or selection failure is logged under
        /// EC13, and the popups stay as they were.
        /// </summary>
        [Action("EYearClick:")]
        void EYearClick(NSObject sender)
        {
            try
            {
                // A non-numeric year title makes Parse throw, and the outer catch logs it under
                // EC13.
                int i = int.Parse(EYear.SelectedItem.Title);
                // The year passes if it is divisible by ConstantsDll.FODL but not by
                // ConstantsDll.ONHUDL, or if it is divisible by 400. A year such as 2000 passes
                // through the 400 clause whatever the other two divisors are.
                if (((i % ConstantsDll.FODL == 0) && (i % ConstantsDll.ONHUDL != 0)) || (i % 400 == 0))
                {
                    if (EMonth.SelectedItem.Title == ConstantsDll.LabelTenNineteen)
                    {
                        // Day titles are parsed as numbers. A day above ConstantsDll.TWNIDL moves
                        // the popup to index ConstantsDll.TwentyDl.
                        if (int.Parse(EDate.SelectedItem.Title) > ConstantsDll.TWNIDL)
                        {
                            // A failed selection is logged under EC01 by this inner catch, and the
                            // handler finishes normally instead of falling into the outer EC13
                            // catch.
                            try{
                                EDate.SelectItem(ConstantsDll.TwentyDl);
                            } catch(Exception exp){
                                String stre = String.Format(ConstantsDll.One, exp);
                                LogDll.WriteErrorLog(" " + stre + " in EC01"); 
                            }
                        }
                    }
                }
                else
                {
                    if (EMonth.SelectedItem.Title == ConstantsDll.LabelTenNineteen)
                    {
                        // When the year test fails, the threshold is ConstantsDll.TwentyDl and the
                        // day jumps to index 27, the twenty-eighth entry of the popup.
                        if (int.Parse(EDate.SelectedItem.Title) > ConstantsDll.TwentyDl)
                        {
                            EDate.SelectItem(27);
                        }
                    }
                }
                DateTime.IsLeapYear(i);
            }
            catch (Exception exp)
            {
                String stre = String.Format(ConstantsDll.One, exp);
                LogDll.WriteErrorLog(" " + stre + " in EC13");
            }
        }
        /// <summary>
        /// Clamps the E day when the E month changes. The month titled LabelTenNineteen uses the
        /// same year test as EYearClick, with a literal 4 as the first divisor. The four month
        /// titles FourThree, FourOne, FourTwo and FourFour move a day above 30 to index
        /// ConstantsDll.TWNIDL. Any other month leaves the day alone.
        /// </summary>
        [Action("EMonthClick:")]
        void EMonthClick(NSObject sender)
        {
            if (EMonth.SelectedItem.Title == ConstantsDll.LabelTenNineteen)
            {
                // The year is parsed only on this branch, so changing to any other month never
                // reads the year popup.
                int i = int.Parse(EYear.SelectedItem.Title);
                if (((i % 4 == 0) && (i % ConstantsDll.ONHUDL != 0)) || (i % 400 == 0))
                {
                    if (int.Parse(EDate.SelectedItem.Title) > ConstantsDll.TWNIDL)
                    {
                        EDate.SelectItem(ConstantsDll.TwentyDl);
                    }
                }
                else
                {
                    // Same fallback as in EYearClick: a day above ConstantsDll.TwentyDl becomes
                    // index 27.
                    if (int.Parse(EDate.SelectedItem.Title) > ConstantsDll.TwentyDl)
                    {
                        EDate.SelectItem(27);
                    }
                }
            }
            else
            {
                // The four months share one rule: a parsed day of 31 or more moves to index
                // ConstantsDll.TWNIDL, while a day of exactly 30 is kept.
                if (EMonth.SelectedItem.Title == ConstantsDll.FourThree)
                {
                    if (int.Parse(EDate.SelectedItem.Title) > 30)
                    {
                        EDate.SelectItem(ConstantsDll.TWNIDL);
                    }
                }
                if (EMonth.SelectedItem.Title == ConstantsDll.FourOne)
                {
                    if (int.Parse(EDate.SelectedItem.Title) > 30)
                    {
                        EDate.SelectItem(ConstantsDll.TWNIDL);
                    }
                }
                if (EMonth.SelectedItem.Title == ConstantsDll.FourTwo)
                {
                    if (int.Parse(EDate.SelectedItem.Title) > 30)
                    {
                        EDate.SelectItem(ConstantsDll.TWNIDL);
                    }
                }
                if (EMonth.SelectedItem.Title == ConstantsDll.FourFour)
                {
                    if (int.Parse(EDate.SelectedItem.Title) > 30)
                    {
                        EDate.SelectItem(ConstantsDll.TWNIDL);
                    }
                }
            }
        }
        /// <summary>
        /// Opens ConstantsDll.HELPURL through the shell, so the system chooses the handler. A
        /// failure is written to Log under VC.HBC.001, and no alert is shown.
        /// </summary>
        [Action("HelpButtonClick:")]
        void HelpButtonClick(NSObject sender)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(ConstantsDll.HELPURL) { UseShellExecute = true });
            } catch (Exception exp){
                String strb = String.Format("{0} exception caught", exp);
                Log.WriteErrorLog(" " + strb + " in VC.HBC.001");
            }
        }
        /// <summary>
        /// Advances the wizard by one tab per click. Four guarded blocks test the selected tab in
        /// order: Tab1, Tab2, Tab3, Tab31. Each path through a matching block returns or ends the
        /// method, so a tab selected by one block is never handled by a later block in the same
        /// click. Each block has its own catch, which logs, shows the exception text in an alert
        /// and stops.
        /// </summary>
        [Action("NextButtonClick:")]
        void NextButtonClick(NSObject sender)
        {
            try
            {
                // Tab1 is select
                // checking for list is zero
                // click on button next
                if (TabView.Selected == Tab1)
                {
                    // Tab2StopButtonClick sets this flag to 1, and it is reset to 0 before every
                    // scan. A stop confirmed during an earlier scan therefore does not carry into
                    // this one.
                    Tab2StopFlag = 0;
                    // An empty Tab1 table means nothing was added through the add buttons, so a
                    // warning is shown and the wizard stays on Tab1.
                    if (Tab1DataSourceObj.Tab1TableList.Count == 0)
                    {
                        NSAlert alert = new NSAlert()
                        {
                            AlertStyle = NSAlertStyle.Warning,
                            MessageText = "No Data Found",
                            Icon = NSImage.ImageNamed(NSImageName.Caution),
                            InformativeText = "You have not selected any files or folders."
                        };
                        alert.RunModal();
                        return;
                    }

                    // While the scan runs, Stop is enabled and Next is disabled. The busy cursor
                    // and wait messages are shown before the worker starts.
                    Tab2StopButton.Enabled = true;
                    NextButton.Enabled = false;
                    Tab2WaitCursor.Hidden = false;
                    Tab2ShowBusyCursor();

                    // The tab at index 1 is selected before the scan starts, so its progress
                    // messages are visible while the scan runs.
                    var tab = TabView.Item(1);
                    TabView.Select(tab);
                    BackButton.Enabled = true;
                    BackButton.Hidden = false;
                    StopButton.Enabled = true;
                    StopButton.Hidden = true;
                    NextButton.Enabled = false;
                    NextButton.Hidden = false;
                    NextButton.Title = "Next";

                    Tab2WaitMessage2.StringValue = "File(s) scanning is in progress";
                    Tab2WaitMessage.StringValue = " ";

                    // The scan runs in Tab1NextThread on a BackgroundWorker thread. This handler
                    // returns at once without waiting for it.
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += new DoWorkEventHandler(Tab1NextThread);
                    worker.RunWorkerAsync();
                    return;
                }
            }
            catch (Exception exp)
            {
                // On failure the busy cursor is hidden and Next is re-enabled, so the user can try
                // again from Tab1.
                Tab1HideBusyCursor();
                NextButton.Enabled = true;
                String stre = String.Format(ConstantsDll.One, exp);
                LogDll.WriteErrorLog(" " + stre + " in NBC01 func");
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = stre
                };
                alert.RunModal();
                return;
            }
            try
            {
                // Tab 2 is selected
                // checking for list is Zero
                // click in button next
                if (TabView.Selected == Tab2)
                {
                    // All seven selection lists are cleared before GetSelectedItems walks
                    // nodeTree. Returning to Tab2 and pressing Next again therefore rebuilds them
                    // instead of appending duplicates.
                    ConstantsDll.inputListFin.Clear();
                    inputListFinFlagInt.Clear();
                    inputListFinFlag.Clear();
                    inputListFinGTakeName.Clear();
                    inputListFinGTakeFlag.Clear();
                    inputListFullDirPath.Clear();
                    inputListFinRoot.Clear();
                    GetSelectedItems(nodeTree);

                    // The count is read after GetSelectedItems has filled
                    // ConstantsDll.inputListFin. An empty result keeps the user on Tab2 with a
                    // warning.
                    if (ConstantsDll.inputListFin.Count <= 0)
                    {
                        NSAlert alert = new NSAlert()
                        {
                            AlertStyle = NSAlertStyle.Warning,
                            Icon = NSImage.ImageNamed(NSImageName.Caution),
                            MessageText = "Data not found",
                            InformativeText = "You have not selected any files or folders"
                        };
                        alert.RunModal();
                        return;
                    }
                    // Unlike the Tab1 step, nothing runs in the background here, so Next stays
                    // enabled after the move.
                    var tab = TabView.Item(2);
                    TabView.Select(tab);
                    BackButton.Enabled = true;
                    BackButton.Hidden = false;
                    StopButton.Hidden = true;
                    NextButton.Enabled = true;
                    NextButton.Hidden = false;
                    NextButton.Title = "Next";

                    // Next is restyled only when iBKMode is 2. Its background colour is picked by
                    // PRODUCTROOTDIR, and its title is rebuilt as an attributed string in white.
                    if (iBKMode == 2)
                    {
                        try
                        {
                            if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.Nine)
                            {
                                NextButton.Cell.BackgroundColor = NSColor.FromRgb(55, 79, 117); //55 79 117 #374F75
                            }
                            if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.OptionTen)
                            {
                                NextButton.Cell.BackgroundColor = NSColor.FromRgb(24, 91, 215); // 24 91 215   #185BD7
                            }
                            if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.TenOne)
                            {
                                NextButton.Cell.BackgroundColor = NSColor.FromRgb(88, 156, 241);  // 88 156 241 #589CF1
                            }

                            NSColor color = NSColor.White;
                            // The range covers the whole current title, so every character gets
                            // the white foreground. The title was set to Next just before the mode
                            // check.
                            NSRange range = new NSRange(0, NextButton.Cell.Title.Length);
                            NSMutableAttributedString attribtitle = new NSMutableAttributedString(NextButton.Cell.Title);
                            attribtitle.AddAttribute(NSStringAttributeKey.ForegroundColor, color, range);

                            NextButton.Cell.AttributedTitle = attribtitle;
                        } catch (Exception exp) {
                            // A styling failure is only logged under VC.NBC.01010120. The tab has
                            // already changed by this point, so the wizard still advances.
                            String stre = string.Format(ConstantsDll.One, exp);
                            LogDll.WriteErrorLog(" " + stre + " in VC.NBC.01010120");
                        }
                    }
                    return;
                }
            }
            catch (Exception exp)
            {
                // Errors are shown in an alert with the full exception text, and the wizard stays
                // where it is.
                String stre = String.Format(ConstantsDll.One, exp);
                LogDll.WriteErrorLog(" " + stre + " in NBC02 func");
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = stre
                };
                alert.RunModal();
                return;
            }
            try
            {
                // Tab3 is selected
                if (TabView.Selected == Tab3)
                {
                    // An empty destination field shows a warning and keeps the user on Tab3.
                    if (DestPathField.StringValue.Length == 0)
                    {
                        NSAlert alert = new NSAlert()
                        {
                            AlertStyle = NSAlertStyle.Warning,
                            Icon = NSImage.ImageNamed(NSImageName.Caution),
                            MessageText = "You have not selected destination path."
                        };
                        alert.RunModal();
                        return;
                    }

                    // From Tab3 the wizard moves to the tab at index 3, and Next is retitled
                    // Export. The export itself starts only in the Tab31 block below.
                    var tab = TabView.Item(3);
                    TabView.Select(tab);
                    BackButton.Enabled = true;
                    BackButton.Hidden = false;
                    StopButton.Hidden = true;
                    NextButton.Hidden = false;
                    NextButton.Title = "Export";
                    NextButton.Enabled = true;
                    return;
                }
            } catch (Exception exp)
            {
                HideFirstProgressBar();
                String stre = String.Format("{0} exception caught", exp);
                Log.WriteErrorLog(" " + stre + " in NextButtonClick03 func");
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = string.Format("{0}", stre)
                };
                alert.RunModal();
                return;
            }

            try
            {
                //tab31
                if (TabView.Selected == Tab31)
                {
                    // Both settings readers run before any check. The checks that follow read
                    // ConstantsDll flags and the Tab31 text fields.
                    GETTab31Settings();
                    GETTab31SettingsS();
                    // When this filter option is on, each chosen From, To or Subject filter needs
                    // text. The else-if chain reports only the first empty filter, in that order.
                    // A user with two empty filters therefore sees two alerts over two clicks.
                    if (ConstantsDll.Tab3Column1)
                    {
                        if (ConstantsDll.Tab3Column12 && Tab31FromSText.StringValue.Length < 1)
                        {
                            NSAlert alert = new NSAlert()
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "Data Missing",
                                InformativeText = "You have selected From filter but have not added any data for From filter"
                            };
                            alert.RunModal();
                            return;
                        }
                        else if (ConstantsDll.Tab3Column13 && Tab31ToSText.StringValue.Length < 1)
                        {
                            NSAlert alert = new NSAlert()
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "Data Missing",
                                InformativeText = "You have selected To filter but have not added any data for To filter"
                            };
                            alert.RunModal();
                            return;
                        }
                        else if (ConstantsDll.Tab3Column14 && Tab31SubSText.StringValue.Length < 1)
                        {
                            NSAlert alert = new NSAlert()
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "Data Missing",
                                InformativeText = "You have selected Subject filter but have not added any data for Subject filter"
                            };
                            alert.RunModal();
                            return;
                        }
                    }
                    // When duplicate checking is on, at least one of the seven criteria flags must
                    // be set. With all seven false, the user stays on Tab31.
                    if (ConstantsDll.Tab31Flag)
                    {
                        if (!(ConstantsDll.Tab31FromFlag || ConstantsDll.Tab31ToFlag || ConstantsDll.Tab31CcFlag || ConstantsDll.Tab31SubFlag || ConstantsDll.Tab31BodyFlag || ConstantsDll.Tab31AttFlag || ConstantsDll.Tab31TimeFlag))
                        {
                            NSAlert alert = new NSAlert()
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "Data Missing",
                                InformativeText = "You have not selected any filter for checking duplicates"
                            };
                            alert.RunModal();
                            return;
                        }
                    }
                    // Code for creating tabview for selected folder
                    Tab4DataSourceObj.Tab4TableList.Clear();
                    // The Tab4 list is emptied, and the table is rebound with a fresh delegate and
                    // reloaded. Rows from an earlier export are gone before this one starts.
                    Tab4Table.DataSource = Tab4DataSourceObj;
                    Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);
                    Tab4Table.ReloadData();

                    // The destination is checked again here, as well as on Tab3.
                    if (DestPathField.StringValue.Length == 0)
                    {
                        NSAlert alert = new NSAlert()
                        {
                            AlertStyle = NSAlertStyle.Warning,
                            Icon = NSImage.ImageNamed(NSImageName.Caution),
                            MessageText = "Data Missing",
                            InformativeText = "You have not selected destination path."
                        };
                        alert.RunModal();
                        return;
                    }
                    // The tab at index 4 is selected only after every check has passed. From here
                    // Back and Next are locked, and Stop is the only active wizard button until
                    // the run ends.
                    var tab = TabView.Item(4);
                    TabView.Select(tab);
                    ScheduleTab4ColumnResize();
                    FirstProgressBar.Hidden = false;
                    FirstProgressBar.StartAnimation(this);
                    BackButton.Enabled = false;
                    BackButton.Hidden = false;
                    StopButton.Hidden = false;
                    StopButton.Enabled = true;
                    NextButton.Enabled = false;
                    NextButton.Hidden = true;

                    // Progress bar code after this point
                    ConstantsDll.iFileCount = 0;
                    // The file count, both bars and the progress values are zeroed, so a repeated
                    // export starts from 0 and not from the previous run's totals.
                    Tab4ProgressBar.DoubleValue = 0d;
                    Tab4FileCount.DoubleValue = 0d;
                    FileProgress = 0d;
                    // For example, with 3 inputs the per-input step below is 33.333…, and three
                    // steps add up to 100.
                    ConstantsDll.IntermediateProgress = 0d;
                    // Each input's share of 100, with its fraction, so the steps reach 100 for
                    // any count. A zero count is ruled out only by the Tab2 check that ran before
                    // this tab was reached.
                    ConstantsDll.ProgressValue = (100d / ConstantsDll.inputListFin.Count);

                    // Each checkbox state is copied into a static bool. Only On gives true, so
                    // both Off and Mixed give false.
                    if (CheckPDF1.State == NSCellStateValue.On)
                    {
                        ConstantsDll.bSelectedChcekBox1Val = true;
                    }
                    else
                    {
                        ConstantsDll.bSelectedChcekBox1Val = false;
                    }
                    if (CheckPDF2.State == NSCellStateValue.On)
                    {
                        ConstantsDll.bSelectedChcekBox2Val = true;
                    }
                    else
                    {
                        ConstantsDll.bSelectedChcekBox2Val = false;
                    }
                    if (CheckPDF3.State == NSCellStateValue.On)
                    {
                        ConstantsDll.bSelectedChcekBox3Val = true;
                    }
                    else
                    {
                        ConstantsDll.bSelectedChcekBox3Val = false;
                    }
                    if (CheckPDF4.State == NSCellStateValue.On)
                    {
                        ConstantsDll.bSelectedChcekBox4Val = true;
                    }
                    else
                    {
                        ConstantsDll.bSelectedChcekBox4Val = false;
                    }

                    // Both the index and the title of the naming choice are stored, and the
                    // popup's index is cast to int.
                    SelectedNamingCon = (int)PopupNameCon.IndexOfSelectedItem;

                    ConstantsDll.fileNameCon = PopupNameCon.SelectedItem.Title;

                    // StopFlag is cleared before the run. A stop confirmed in StopButtonClick
                    // during an earlier export therefore does not end this one at once.
                    ConstantsDll.StopFlag = false;

                    // The current time is read once, and the output folder name is built from it.
                    DateTime dateTime = DateTime.Now;
                    // Picks the sixteenth entry of the culture-dependent formats list, so the
                    // folder name changes with the machine's locale; a '/' in it is replaced so it
                    // stays one folder.
                    String strdirtimes = dateTime.GetDateTimeFormats()[15].Replace("/", "-");
                    // The time-named subfolder is joined under strDestFilePathTab3 with a '/'
                    // separator.
                    ConstantsDll.strDestFilePath = strDestFilePathTab3 + "/" + strdirtimes;
                    try
                    {
                        // CreateDirectory succeeds without change when the folder already exists.
                        // Two exports whose formatted times match therefore write into the same
                        // folder.
                        System.IO.Directory.CreateDirectory(ConstantsDll.strDestFilePath);
                    }
                    catch (Exception exp)
                    {
                        String stre = string.Format("{0} exception caught", exp);
                        // If the subfolder cannot be created, output falls back to
                        // strDestFilePathTab3 itself, and the exception is not logged.
                        ConstantsDll.strDestFilePath = strDestFilePathTab3;
                    }


                    // Every setting above is in place before ThreadRunFunc is started on its own
                    // thread. The handler then returns without waiting for it.
                    HideXButton();
                    new Thread(new ThreadStart(ThreadRunFunc)).Start();
                }
            } catch(Exception exp)
            {
                // The catch hides the progress bar this block may have started, logs the error
                // under NextButtonClick03 and shows it in an alert.
                HideFirstProgressBar();
                String stre = String.Format("{0} exception caught", exp);
                Log.WriteErrorLog(" " + stre + " in NextButtonClick03 func");
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = string.Format("{0}", stre)
                };
                alert.RunModal();
            }
        }
        /// <summary>
        /// Although bound to the day action, this applies month clamping to the S day. For the
        /// month titled LabelTenNineteen, the limit depends on the year test. For the four months
        /// FourThree, FourOne, FourTwo and FourFour, a day above 30 goes to index TWNIDL.
        /// </summary>
        [Action("SDateClick:")]
        void SDateClick(NSObject sender)
        {
            if (SMonth.SelectedItem.Title == ConstantsDll.LabelTenNineteen)
            {
                int i = int.Parse(SYear.SelectedItem.Title);
                if (((i % 4 == 0) && (i % ConstantsDll.ONHUDL != 0)) || (i % 400 == 0))
                {
                    if (int.Parse(SDate.SelectedItem.Title) > ConstantsDll.TWNIDL)
                    {
                        SDate.SelectItem(ConstantsDll.TwentyDl);
                    }
                }
                else
                {
                    if (int.Parse(SDate.SelectedItem.Title) > ConstantsDll.TwentyDl)
                    {
                        SDate.SelectItem(27);
                    }
                }
            }
            // Unlike in SMonthClick, these four checks are not in an else, so they are tested
            // whatever the month title is.
            if (SMonth.SelectedItem.Title == ConstantsDll.FourThree)
            {
                if (int.Parse(SDate.SelectedItem.Title) > 30)
                {
                    SDate.SelectItem(ConstantsDll.TWNIDL);
                }
            }
            if (SMonth.SelectedItem.Title == ConstantsDll.FourOne)
            {
                if (int.Parse(SDate.SelectedItem.Title) > 30)
                {
                    SDate.SelectItem(ConstantsDll.TWNIDL);
                }
            }
            if (SMonth.SelectedItem.Title == ConstantsDll.FourTwo)
            {
                if (int.Parse(SDate.SelectedItem.Title) > 30)
                {
                    SDate.SelectItem(ConstantsDll.TWNIDL);
                }
            }
            if (SMonth.SelectedItem.Title == ConstantsDll.FourFour)
            {
                if (int.Parse(SDate.SelectedItem.Title) > 30)
                {
                    SDate.SelectItem(ConstantsDll.TWNIDL);
                }
            }
        }
        /// <summary>
        /// Same clamping as EMonthClick, applied to the S year, month and day popups.
        /// </summary>
        [Action("SMonthClick:")]
        void SMonthClick(NSObject sender)
        {
            if (SMonth.SelectedItem.Title == ConstantsDll.LabelTenNineteen)
            {
                int i = int.Parse(SYear.SelectedItem.Title);
                if (((i % 4 == 0) && (i % ConstantsDll.ONHUDL != 0)) || (i % 400 == 0))
                {
                    if (int.Parse(SDate.SelectedItem.Title) > ConstantsDll.TWNIDL)
                    {
                        SDate.SelectItem(ConstantsDll.TwentyDl);
                    }
                }
                else
                {
                    if (int.Parse(SDate.SelectedItem.Title) > ConstantsDll.TwentyDl)
                    {
                        SDate.SelectItem(27);
                    }
                }
            }
            else
            {
                if (SMonth.SelectedItem.Title == ConstantsDll.FourThree)
                {
                    if (int.Parse(SDate.SelectedItem.Title) > 30)
                    {
                        SDate.SelectItem(ConstantsDll.TWNIDL);
                    }
                }
                if (SMonth.SelectedItem.Title == ConstantsDll.FourOne)
                {
                    if (int.Parse(SDate.SelectedItem.Title) > 30)
                    {
                        SDate.SelectItem(ConstantsDll.TWNIDL);
                    }
                }
                if (SMonth.SelectedItem.Title == ConstantsDll.FourTwo)
                {
                    if (int.Parse(SDate.SelectedItem.Title) > 30)
                    {
                        SDate.SelectItem(ConstantsDll.TWNIDL);
                    }
                }
                if (SMonth.SelectedItem.Title == ConstantsDll.FourFour)
                {
                    if (int.Parse(SDate.SelectedItem.Title) > 30)
                    {
                        SDate.SelectItem(ConstantsDll.TWNIDL);
                    }
                }
            }
        }
        /// <summary>
        /// One button with two roles, chosen by its title. While it reads Stop, it asks for
        /// confirmation and sets ConstantsDll.StopFlag. When its title equals
        /// ConstantsDll.SixThree, it opens a path under the Desktop folder. Failures are logged
        /// under StopButtonClick.
        /// </summary>
        [Action("StopButtonClick:")]
        void StopButtonClick(NSObject sender)
        {
            try
            {
                if (StopButton.Title == "Stop")
                {
                    NSAlert alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "Are you sure, you want to stop ?",
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        MessageText = ConstantsDll.FiveOne
                    };
                    alert.AddButton("Ok");
                    alert.AddButton("Cancel");
                    // RunModal returns 1000 for the first added button, here Ok. Choosing Cancel
                    // leaves StopFlag unchanged.
                    if (alert.RunModal() == 1000)
                    {
                        ConstantsDll.StopFlag = true;
                    }
                }
                else if (StopButton.Title == ConstantsDll.SixThree)
                {
                    // The path is built as Desktop/PRODUCTROOTDIR/PRODUCTNAMEDIR/FourNine, joined
                    // with '/', and opened through the shell so the system chooses the
                    // application.
                    String stropenfile = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    stropenfile = stropenfile + "/" + ConstantsDll.PRODUCTROOTDIR + "/" + ConstantsDll.PRODUCTNAMEDIR + "/" + ConstantsDll.FourNine;
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(stropenfile) { UseShellExecute = true });
                }

            } catch (Exception exp)
            {
                String stre = String.Format(ConstantsDll.One, exp);
                LogDll.WriteErrorLog(" " + stre + " in StopButtonClick func");
            }
        }
        /// <summary>
        /// Opens ConstantsDll.SUPPORTURL the same way HelpButtonClick opens its URL. Failures go to
        /// Log under VC.SBC.001, with no alert.
        /// </summary>
        [Action("SuportBottonClick:")]
        void SuportBottonClick(NSObject sender)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(ConstantsDll.SUPPORTURL) { UseShellExecute = true });
            } catch (Exception exp){
                String strb = String.Format("{0} exception caught", exp);
                Log.WriteErrorLog(" " + strb + " in VC.SBC.001");
            }
        }
        /// <summary>
        /// Clamps the S day when the S year changes, but only for the month titled
        /// LabelTenNineteen. If the year test passes, a day above TWNIDL goes to index TwentyDl. If
        /// it fails, a day above TwentyDl goes to index 27. For any other month, the current index
        /// is selected again.
        /// </summary>
        [Action("SYearClick:")]
        void SYearClick(NSObject sender)
        {
            try{
                // A non-numeric year or day title throws, and the catch logs it under SYC01.
                int i = int.Parse(SYear.SelectedItem.Title);
                if (((i % 4 == 0) && (i % ConstantsDll.ONHUDL != 0)) || (i % 400 == 0))
                {
                    if (SMonth.SelectedItem.Title == ConstantsDll.LabelTenNineteen)
                    {
                        if (int.Parse(SDate.SelectedItem.Title) > ConstantsDll.TWNIDL)
                        {
                            // A failed selection here is swallowed without logging, and the
                            // handler goes on.
                            try
                            {
                                SDate.SelectItem(ConstantsDll.TwentyDl); 
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        var index = SDate.IndexOfSelectedItem;
                        SDate.SelectItem(index);
                    }
                }
                else
                {
                    if (SMonth.SelectedItem.Title == ConstantsDll.LabelTenNineteen)
                    {
                        if (int.Parse(SDate.SelectedItem.Title) > ConstantsDll.TwentyDl)
                        {
                            SDate.SelectItem(27);
                        }
                    }
                    else
                    {
                        var index = SDate.IndexOfSelectedItem;
                        SDate.SelectItem(index);
                    }
                }
                DateTime.IsLeapYear(i);
            }
            catch (Exception exp)
            {
                String stre = String.Format(ConstantsDll.One, exp);
                LogDll.WriteErrorLog(" " + stre + " in SYC01");
            }
        }
        /// <summary>
        /// Adds mbox files chosen in an open panel to both inputList and the Tab1 table, then
        /// rebinds and reloads the table. Null-reference, argument-null and other exceptions are
        /// each logged with their own code and shown in an alert.
        /// </summary>
        [Action("Tab1AddFilesClick:")]
        void Tab1AddFilesClick(NSObject sender)
        {
            try
            {
                NSOpenPanel op = NSOpenPanel.OpenPanel;
                op.CanChooseFiles = true;
                op.AllowsMultipleSelection = true;
                op.CanChooseDirectories = false;
                // RunModal returns 1 when the panel is confirmed. Any other result, such as
                // Cancel, leaves both lists untouched.
                if (op.RunModal() == 1)
                {
                    foreach (NSUrl url in op.Urls)
                    {
                        string path = url.Path;
                        FileInfo fileinfo = new FileInfo(path);
                        // IF file name is having ".mbox" extension then only go on else dispaly a popup message saying please select a mbox file and not any other file
                        if (fileinfo.Name.IndexOf(ConstantsDll.EightFive, StringComparison.CurrentCultureIgnoreCase) == -1)
                        {
                            // The name test searches for ConstantsDll.EightFive anywhere in the
                            // file name, ignoring case. Each rejected file gets its own alert, and
                            // the loop goes on to the next file.
                            NSAlert alert = new NSAlert()
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                MessageText = "Invalid File",
                                InformativeText = fileinfo.Name + " is not a valid mbox file."
                            };
                            alert.RunModal();
                        }
                        else
                        {
                            // A path already in inputList is skipped, so picking the same file
                            // twice adds only one row.
                            if (!FindFileInInputList(path))
                            {
                                // inputList and the table list are appended together, so they stay
                                // aligned by index. Tab1RemoveClick removes by that shared index.
                                inputList.Add(path);

                                Tab1DataSourceObj.Tab1TableList.Add(new Tab1Table(path));
                            }
                        }
                    }
                    // The data source and a new delegate are set after every change, and
                    // ReloadData then redraws the rows.
                    Tab1Table.DataSource = Tab1DataSourceObj;
                    Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
                    Tab1Table.ReloadData();
                }
            }
            catch (NullReferenceException exp)
            {
                String stre = String.Format(ConstantsDll.One, exp);
                LogDll.WriteErrorLog(" " + stre + " in VC.T1AFC.003");
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = stre
                };
                alert.RunModal();
            }
            catch (ArgumentNullException exp)
            {
                String stre = String.Format(ConstantsDll.One, exp);
                LogDll.WriteErrorLog(" " + stre + " in VC.T1AFC.002");
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = stre,
                };
                alert.RunModal();
            }
            catch (Exception exp)
            {
                String stre = String.Format(ConstantsDll.One, exp);
                LogDll.WriteErrorLog(" " + stre + " in VC.T1AFC.001");
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = stre,
                };
                alert.RunModal();
            }
        }
        /// <summary>
        /// Adds chosen folders with the same duplicate check and the same alignment of inputList
        /// and the table as Tab1AddFilesClick. Folders are not tested for the mbox name.
        /// </summary>
        [Action("Tab1AddFolderClick:")]
        void Tab1AddFolderClick(NSObject sender)
        {
            try
            {
                NSOpenPanel op = NSOpenPanel.OpenPanel;
                op.CanChooseFiles = false;
                op.AllowsMultipleSelection = true;
                op.CanChooseDirectories = true;
                if (op.RunModal() == 1)
                {
                    foreach (NSUrl url in op.Urls)
                    {
                        string path = url.Path;
                        string pathbackup = path;
                        // Folders are stored in inputList with the EightThree suffix the scan
                        // looks for, while the table shows the plain path; FindFileInInputList is
                        // therefore checked against the suffixed form.
                        path = path + ConstantsDll.EightThree;
                        if (!FindFileInInputList(path))
                        {
                            inputList.Add(path);

                            Tab1DataSourceObj.Tab1TableList.Add(new Tab1Table(pathbackup));
                        }
                    }
                    Tab1Table.DataSource = Tab1DataSourceObj;
                    Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
                    Tab1Table.ReloadData();
                }
            }
            catch (NullReferenceException exp)
            {
                String stre = String.Format(ConstantsDll.One, exp);
                LogDll.WriteErrorLog(" " + stre + " in VC.T1AFolC.003");
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    MessageText = stre,
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                alert.RunModal();
            }
            catch (ArgumentNullException exp)
            {
                String stre = String.Format(ConstantsDll.One, exp);
                LogDll.WriteErrorLog(" " + stre + " in VC.T1AFolC.002");
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    MessageText = stre,
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                alert.RunModal();
            }
            catch (Exception exp)
            {
                String stre = String.Format(ConstantsDll.One, exp);
                LogDll.WriteErrorLog(" " + stre + " in VC.T1AFolC.001");
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    MessageText = stre,
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                alert.RunModal();
            }
        }
        /// <summary>
        /// Empties the table list and inputList together, keeping them aligned, and reloads the
        /// table with no rows.
        /// </summary>
        [Action("Tab1RemoveAllClick:")]
        void Tab1RemoveAllClick(NSObject sender)
        {
            try
            {
                Tab1DataSourceObj.Tab1TableList.Clear();
                Tab1Table.DataSource = Tab1DataSourceObj;
                Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
                Tab1Table.ReloadData();
                inputList.Clear();
            }
            catch (Exception exp)
            {
                String stre = String.Format(ConstantsDll.One, exp);
                LogDll.WriteErrorLog(" " + stre + " in VC.T1RAC.001");
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    MessageText = stre,
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                alert.RunModal();
            }
        }
        /// <summary>
        /// Removes every selected row from both inputList and the table list. With no selection, a
        /// warning is shown and nothing changes.
        /// </summary>
        [Action("Tab1RemoveClick:")]
        void Tab1RemoveClick(NSObject sender)
        {
            try
            {
                var selection = Tab1Table.SelectedRows;
                if (selection.Count == 0)
                {
                    NSAlert alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        MessageText = "You have not selected any files or folders.",
                        Icon = NSImage.ImageNamed(NSImageName.Caution)
                    };
                    alert.RunModal();
                    return;
                }
                // Selected rows are enumerated in ascending order, and each removal shifts later
                // rows up by one, so incr counts the earlier removals. For rows 2 and 5, row 2 is
                // removed first, then index 5 - 1 = 4, where the old row 5 now sits.
                int incr = 0;
                foreach (int row in selection)
                {
                    inputList.RemoveAt(row - incr);
                    Tab1DataSourceObj.Tab1TableList.RemoveAt(row - incr);
                    incr++;
                }
                Tab1Table.DataSource = Tab1DataSourceObj;
                Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
                Tab1Table.ReloadData();
            }
            catch (Exception exp)
            {
                String stre = String.Format(ConstantsDll.One, exp);
                LogDll.WriteErrorLog(" " + stre + " in VC.T1RC.001");
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    MessageText = stre,
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                alert.RunModal();
            }
        }
        /// <summary>
        /// Asks for confirmation and, on Ok (return value 1000), sets Tab2StopFlag to 1.
        /// NextButtonClick resets the flag to 0 before each scan. Cancel leaves it unchanged.
        /// </summary>
        [Action("Tab2StopButtonClick:")]
        void Tab2StopButtonClick(NSObject sender)
        {
            NSAlert alert = new NSAlert()
            {
                AlertStyle = NSAlertStyle.Informational,
                InformativeText = "Are you sure, you want to stop ?",
                Icon = NSImage.ImageNamed(NSImageName.Caution),
                MessageText = ConstantsDll.FiveOne
            };
            alert.AddButton("Ok");
            alert.AddButton("Cancel");
            if (alert.RunModal() == 1000)
            {
                Tab2StopFlag = 1;
            }
        }
    }
}
