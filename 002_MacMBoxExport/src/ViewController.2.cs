/*
 * Partial ViewController code that draws a custom header and footer, sends header-menu picks to
 * link, log, about and licence actions, and loads licence details on a pool thread before showing
 * them on the main thread. It also runs a one-second elapsed-time label. On the scan path, a
 * background handler fills the second page and posts its outcome to the UI. A recursive tree walk
 * copies each selected node into parallel lists, and the third page's filter controls are copied
 * into static fields on ConstantsDll. That static state is shared with other code, so the order of
 * reads and writes across these methods matters.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using AppKit;
using ObjCRuntime;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using MacMBoxExport;
using Syncfusion.XlsIO;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Hides the old header views and any full-width bottom image, then adds a 98-point header
        /// and a 65-point blue footer. A ResizableHeaderView already present in View.Subviews makes
        /// the method return at once, so a second call adds nothing. Any exception is logged and
        /// not rethrown, so the view may be left half changed.
        /// </summary>
        private void ConfigureResizableHeaderAndFooter()
        {
            try
            {
                if (View.Subviews.OfType<ResizableHeaderView>().Any())
                    return;

                // Both heights are in points and set both the new views' sizes and the band in
                // which older views are hidden.
                var headerHeight = (nfloat)98;
                var footerHeight = (nfloat)65;
                var bounds = View.Bounds;
                // The y origin is at the bottom, so this is the lower edge of the top strip. With
                // bounds (0, 0, 800, 600), headerY is 502, and any subview whose frame starts at y
                // 501 or above gets hidden.
                var headerY = bounds.Y + bounds.Height - headerHeight;

                foreach (var child in View.Subviews)
                {
                    var frame = child.Frame;
                    // The 1-point slack catches views sitting a fraction of a point below the
                    // band.
                    var isStandardHeader = frame.Y >= headerY - 1;
                    // Only an NSImageView at or below y 0 that spans the view's width, within 1
                    // point, counts as the old footer image. Other bottom views stay visible.
                    var isLegacyFooterImage = child is NSImageView && frame.Y <= 0 && frame.Width >= bounds.Width - 1;
                    if (isStandardHeader || isLegacyFooterImage)
                    {
                        // Old views are hidden, not removed, so outlets that point to them still
                        // work.
                        child.Hidden = true;
                    }
                }

                // MinYMargin lets only the bottom margin stretch, so the header stays pinned to
                // the top edge when the window is resized. WidthSizable keeps it full width.
                var header = new ResizableHeaderView(new CGRect(bounds.X, headerY, bounds.Width, headerHeight))
                {
                    AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin
                };
                // Every header menu pick reaches HandleHeaderMenuItemClick with the index of the
                // item chosen.
                header.MenuItemClicked += HandleHeaderMenuItemClick;

                // MaxYMargin is the mirror of the header's mask and keeps the footer pinned to the
                // bottom edge. WantsLayer must be set before Layer is used on the next line, which
                // sets the background.
                var footer = new NSView(new CGRect(bounds.X, bounds.Y, bounds.Width, footerHeight))
                {
                    WantsLayer = true,
                    AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin
                };
                footer.Layer.BackgroundColor = NSColor.FromRgb(5, 122, 236).CGColor;

                // Subviews are ordered back to front. Adding the footer below the first one puts
                // it behind every existing control.
                var oldestVisibleSublayer = View.Subviews.FirstOrDefault();
                if (oldestVisibleSublayer != null)
                    View.AddSubview(footer, NSWindowOrderingMode.Below, oldestVisibleSublayer);
                else
                    View.AddSubview(footer);
                // The header is added last so it lies above every other subview and can take its
                // clicks.
                View.AddSubview(header);
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog(" Resizable header/footer setup failed: " + ex);
            }
        }

        /// <summary>
        /// Maps a header menu index to an action: 0 help link, 1 support link, 2 About dialog, 3
        /// buy link, 4 saving log, 5 licence. Any other index does nothing. Exceptions from these
        /// actions are logged here.
        /// </summary>
        private void HandleHeaderMenuItemClick(int itemIndex)
        {
            try
            {
                switch (itemIndex)
                {
                    case 0:
                        hButton_Activated(this, EventArgs.Empty);
                        break;
                    case 1:
                        sButton_Activated(this, EventArgs.Empty);
                        break;
                    case 2:
                        aButton_Activated(this, EventArgs.Empty);
                        break;
                    case 3:
                        buyButton_Activated(this, EventArgs.Empty);
                        break;
                    case 4:
                        bButton2_Activated(this, EventArgs.Empty);
                        break;
                    case 5:
                        LicenseMenuClicked();
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog(" Header menu action failed: " + ex);
            }
        }

        /// <summary>
        /// For product type ConstantsDll.Three, read from either the global or the instance field,
        /// a usable ActLic button is clicked in code instead. In every other case, the licence
        /// details are fetched and shown.
        /// </summary>
        private void LicenseMenuClicked()
        {
            if ((ConstantsDll.strProdTypeG == ConstantsDll.Three) || (strProductType == ConstantsDll.Three))
            {
                // ActLic must be non-null, enabled and visible. If any of these fails, control
                // falls through to ShowLicenseDetails even for product type Three.
                if (ActLic != null && ActLic.Enabled && !ActLic.Hidden)
                {
                    ActLic.PerformClick(this);
                    return;
                }
            }

            ShowLicenseDetails();
        }

        /// <summary>
        /// Runs LicenseDetailsService.Fetch on a pool thread so the UI does not block. It then goes
        /// back to the main thread to show either an error alert or a LicenseDetailsDlg sheet.
        /// </summary>
        private void ShowLicenseDetails()
        {
            // Clicks made while a fetch is still running are ignored. The flag is cleared only in
            // the main-thread block below, so it stays set from the click until that result has
            // been handled.
            if (_licenseFetchInProgress)
                return;

            _licenseFetchInProgress = true;
            ThreadPool.QueueUserWorkItem(delegate
            {
                LicenseDetailsService.Result result;
                try
                {
                    result = LicenseDetailsService.Fetch();
                }
                catch (Exception ex)
                {
                    Log.WriteErrorLog(" " + ex + " in VC.SLD.001");
                    // A thrown Fetch becomes a Result with only ErrorMessage set, so the
                    // main-thread block below has a single path for errors.
                    result = new LicenseDetailsService.Result
                    {
                        ErrorMessage = "Could not fetch the licence details."
                    };
                }

                // AppKit views and sheets must be created on the main thread. The result is
                // captured by the closure and handed over here.
                BeginInvokeOnMainThread(delegate
                {
                    try
                    {
                        // A non-empty ErrorMessage takes priority. Details is used only when
                        // ErrorMessage is null or empty.
                        if (!string.IsNullOrEmpty(result.ErrorMessage))
                        {
                            ShowLicenseDetailsError(result.ErrorMessage);
                        }
                        else
                        {
                            var lDetailsDlg = new LicenseDetailsDlg(result.Details);
                            PresentViewControllerAsSheet(lDetailsDlg);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.WriteErrorLog(" " + ex + " in VC.SLD.002");
                    }
                    finally
                    {
                        // Done in finally so that a throw while building or presenting the sheet
                        // does not leave every later click ignored.
                        _licenseFetchInProgress = false;
                    }
                });
            });
        }

        /// <summary>
        /// Shows a blocking warning alert. Null, empty or whitespace-only messages fall back to the
        /// default licence text.
        /// </summary>
        private void ShowLicenseDetailsError(string message)
        {
            using (var alert = new NSAlert
            {
                AlertStyle = NSAlertStyle.Warning,
                Icon = NSImage.ImageNamed(NSImageName.Caution),
                MessageText = "License Details",
                InformativeText = string.IsNullOrWhiteSpace(message) ? "Could not fetch the licence details." : message
            })
            {
                // RunModal blocks until the user dismisses the alert. After that, the using block
                // disposes it.
                alert.RunModal();
            }
        }

        // Show Help Link
        void hButton_Activated(object sender, EventArgs e)
        {
            // UseShellExecute true makes the OS open the address with its default handler. On .NET
            // Core and later, Process.Start with a URL fails when this is false. Failures are only
            // logged.
            try
            {
                Process.Start(new ProcessStartInfo(ConstantsDll.HELPURL) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                string strtemp1 = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strtemp1 + " in VC.hB_A.001");
            }
        }

        // Show About Us Dialog
        void aButton_Activated(object sender, EventArgs e)
        {
            try
            {
                // The `as` cast yields null if the storyboard controller with this identifier is
                // not an AboutUsDlg. That null then reaches PresentViewControllerAsModalWindow
                // inside the try.
                var aUsDlg = NSStoryboard.FromName("Main", null).InstantiateControllerWithIdentifier("AboutUsDlg") as AboutUsDlg;
                PresentViewControllerAsModalWindow(aUsDlg);
                // The flag is set only after the present call returns without throwing.
                ConstantsDll.aDFlag = true;
            }
            catch (Exception ex)
            {
                string strtemp1 = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strtemp1 + " in VC.hB_A.001");
            }
        }

        // Show Buy Link
        void buyButton_Activated(object sender, EventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(ConstantsDll.BUYURL) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                string strtemp = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strtemp + " in VC.bB_A.001");
            }
        }

        // Show Support Link
        void sButton_Activated(object sender, EventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(ConstantsDll.SUPPORTURL) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                string strtemp = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strtemp + " in VC.sB_A.001");
            }
        }

        // Show Saving Log Link
        void bButton1_Activated(object sender, EventArgs e)
        {
            try
            {
                string tempFile = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                // Builds Desktop/PRODUCTROOTDIR/PRODUCTNAMEDIR/SavingLog.txt with '/' separators,
                // the path separator on macOS.
                tempFile = tempFile + "/" + ConstantsDll.PRODUCTROOTDIR + "/" + ConstantsDll.PRODUCTNAMEDIR + "/SavingLog.txt";

                // An existing log opens in the default app for .txt files. A missing one shows an
                // informational "Reports not found." alert.
                if (System.IO.File.Exists(tempFile) == true)
                    Process.Start(new ProcessStartInfo(tempFile) { UseShellExecute = true });
                else
                {
                    var alert = new NSAlert
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "Reports not found.",
                        Icon = NSImage.ImageNamed(NSImageName.Info),
                        MessageText = "Not Found"
                    };
                    alert.RunModal();
                }
            }
            catch (Exception ex)
            {
                string strtemp1 = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strtemp1 + " in VC.bB1_A.001");
            }
        }

        // Show Saving Log Link
        void bButton2_Activated(object sender, EventArgs e)
        {
            // Same steps as bButton1_Activated, including the same path. Header menu index 4
            // reaches this handler, and only the log tag differs.
            try
            {
                string tempFile = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                tempFile = tempFile + "/" + ConstantsDll.PRODUCTROOTDIR + "/" + ConstantsDll.PRODUCTNAMEDIR + "/SavingLog.txt";

                if (System.IO.File.Exists(tempFile) == true)
                    Process.Start(new ProcessStartInfo(tempFile) { UseShellExecute = true });
                else
                {
                    var alert = new NSAlert
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "Reports not found.",
                        Icon = NSImage.ImageNamed(NSImageName.Info),
                        MessageText = "Not Found"
                    };
                    alert.RunModal();
                }
            }
            catch (Exception ex)
            {
                string strtemp1 = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strtemp1 + " in VC.bB2_A.001");
            }
        }

        /// <summary>
        /// Resets the shared second counter and starts a System.Threading.Timer that fires at once
        /// and then every 1000 ms on a pool thread.
        /// </summary>
        private void StartWorkTimer()
        {
            ConstantsDll._elapsedSeconds = 0;
            // Due time 0 makes the first tick show 00:00:00 right away, and not after one second.
            _timer = new Timer(UpdateTimerCallback, null, 0, 1000);
        }

        /// <summary>
        /// Runs on a pool thread. It formats the current count, posts the label update to the main
        /// thread, then adds one.
        /// </summary>
        private void UpdateTimerCallback(object state)
        {
            var elapsed = TimeSpan.FromSeconds(ConstantsDll._elapsedSeconds);
            // "hh" is the hours part of the TimeSpan, 0 to 23, and days are dropped. For example,
            // 3725 seconds shows 01:02:05, while 90000 seconds (25 hours) shows 01:00:00.
            string timeString = elapsed.ToString(@"hh\:mm\:ss");

            // InvokeOnMainThread waits for the label to be set. The increment below therefore
            // comes after the displayed value has been read.
            InvokeOnMainThread(() =>
            {
                if (timerLabel != null)
                {
                    timerLabel.StringValue = timeString;
                }
            });

            ConstantsDll._elapsedSeconds++;
        }

        /// <summary>
        /// Stops further ticks and then frees the timer. If StartWorkTimer has never run, the null
        /// checks make this do nothing.
        /// </summary>
        public void StopWorkTimer()
        {
            _timer?.Change(Timeout.Infinite, Timeout.Infinite);
            _timer?.Dispose();
        }

        public void SetWindowTitle(string strTitle)
        {
            try
            {
                // View.Window is null until the view is placed in a window. The
                // NullReferenceException that results is caught and logged, and the title is not
                // set.
                View.Window.Title = strTitle;
            }
            catch (Exception ex)
            {
                string strTemp = System.String.Format(ConstantsDll.One, ex);

                LogDll.WriteErrorLog(" " + strTemp + " in VC.SWT.001");
            }
        }

        /// <summary>
        /// Passes straight through to the base property and adds no behaviour.
        /// </summary>
        public override NSObject RepresentedObject
        {
            get
            {
                return base.RepresentedObject;
            }
            set
            {
                base.RepresentedObject = value;
            }
        }

        #region Find
        /// <summary>
        /// Returns true only when inputList is non-empty and some entry contains fileName as a
        /// substring. For example, "a.mbox" matches "/x/data.mbox". A null fileName throws inside
        /// Contains, which is logged, and the method returns false.
        /// </summary>
        public bool FindFileInInputList(string fileName)
        {
            try
            {
                bool bRet = true;

                if (inputList.Count == 0)
                    bRet = false;

                if (inputList.Find(x => x.Contains(fileName)) == null)
                    bRet = false;

                return bRet;
            }
            catch (Exception ex)
            {
                string strTemp = string.Format(ConstantsDll.One, ex);

                LogDll.WriteErrorLog(" " + strTemp + " in FFIIL.001");
                return false;
            }
        }

        /// <summary>
        /// Searches inputListTab2 for an exact entry equal to fileName with its first character
        /// replaced, trying "D" first and then "F". For example, "Xmail/box" is checked as
        /// "Dmail/box" and then "Fmail/box".
        /// </summary>
        public bool FindFileInInputList2(string fileName)
        {
            try
            {
                bool bRet = true;

                if (inputListTab2.Count == 0)
                    bRet = false;

                // An empty fileName throws here. The catch logs it and returns false.
                string strTemp = fileName.Remove(0, 1);
                string strTemp1 = "D";
                strTemp1 += strTemp;

                if (inputListTab2.Find(x => x == strTemp1) == null)
                {
                    string strTemp2 = "F";
                    strTemp2 += strTemp;

                    // bRet stays true if either prefixed form is found. The first check above has
                    // already set it false for an empty list.
                    if (inputListTab2.Find(x => x == strTemp2) == null)
                        bRet = false;
                }

                return bRet;
            }
            catch (Exception ex)
            {
                string strTemp = string.Format(ConstantsDll.One, ex);
                LogDll.WriteErrorLog(" " + strTemp + " in VC.FFIIL2.001");
                return false;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against the static ConstantsDll.inputListFin shared with
        /// GetSelectedItems. An empty list returns false.
        /// </summary>
        public bool FindFileInInputListFin(string fileName)
        {
            try
            {
                bool bRet = true;

                if (ConstantsDll.inputListFin.Count == 0)
                    bRet = false;

                if (ConstantsDll.inputListFin.Find(x => x == fileName) == null)
                    bRet = false;

                return bRet;

            }
            catch (Exception ex)
            {
                string strTemp = string.Format(ConstantsDll.One, ex);

                LogDll.WriteErrorLog(" " + strTemp + " in VC.FFIILF.001");
                return false;
            }
        }
        #endregion

        #region Alert Functions

        /// <summary>
        /// Blocking critical alert for a failed second-page load. RunModal needs the main thread,
        /// which is why Tab1NextThread posts it there.
        /// </summary>
        public void ShowAlert()
        {
            //Create a new NSAlert..
            var alert = new NSAlert
            {
                AlertStyle = NSAlertStyle.Critical,
                Icon = NSImage.ImageNamed(NSImageName.Caution),
                MessageText = "Critical error",
                InformativeText = "Critical error in initializing page 2 data."
            };

            alert.RunModal();
        }

        /// <summary>
        /// Blocking critical alert shown when the scan found no usable mbox input, that is, when
        /// FillDataforTab2 returns 2.
        /// </summary>
        public void ShowAlertNoValidInput()
        {
            //Create a new NSAlert..
            var alert = new NSAlert
            {
                AlertStyle = NSAlertStyle.Critical,
                Icon = NSImage.ImageNamed(NSImageName.Caution),
                MessageText = "No Data",
                InformativeText = "No valid mbox file found"
            };

            alert.RunModal();
        }

        #endregion

        #region Next Button

        /// <summary>
        /// A failure to enable the button, such as an unconnected outlet, is logged and swallowed.
        /// </summary>
        public void EnableNextButton()
        {
            try
            {
                NextButton.Enabled = true;
            }
            catch (Exception ex)
            {
                string strTemp = System.String.Format(ConstantsDll.One, ex);

                LogDll.WriteErrorLog(" " + strTemp + " in VC.ENB.002");
            }
        }

        #endregion
        #region Multithread Events

        /// <summary>
        /// DoWork handler for a BackgroundWorker, so it runs off the main thread. Every UI step is
        /// posted with BeginInvokeOnMainThread, and posted blocks run in the order they were
        /// posted.
        /// </summary>
        void Tab1NextThread(object sender, DoWorkEventArgs e)
        {
            try
            {
                int iRet = FillDataforTab2();

                // 1 means the load failed and 2 means no valid input. Both show their alert, stop
                // the spinner and refresh the status, but leave the Next button as it was.
                if (iRet == 1)
                {
                    BeginInvokeOnMainThread(delegate
                    {
                        ShowAlert();
                    });

                    BeginInvokeOnMainThread(delegate
                    {
                        Tab2StopBusyCursor();
                    });

                    BeginInvokeOnMainThread(delegate
                    {
                        Tab2UIStatusUpdatePostOLMScan();
                    });
                }
                else if (iRet == 2)
                {
                    BeginInvokeOnMainThread(delegate
                    {
                        ShowAlertNoValidInput();
                    }); 
                    
                    BeginInvokeOnMainThread(delegate
                    {
                        Tab2StopBusyCursor();
                    });

                    BeginInvokeOnMainThread(delegate
                    {
                        Tab2UIStatusUpdatePostOLMScan();
                    });
                }
                else
                {
                    // Any other return value counts as success. It is the only path that enables
                    // the Next button.
                    BeginInvokeOnMainThread(delegate
                    {
                        Tab2StopBusyCursor();
                    });

                    BeginInvokeOnMainThread(delegate
                    {
                        EnableNextButton();
                    });

                    BeginInvokeOnMainThread(delegate
                    {
                        Tab2UIStatusUpdatePostOLMScan();
                    });
                }
            }
            catch (Exception ex)
            {
                // On an exception, only the spinner is stopped. Neither the status refresh nor the
                // Next button is run.
                BeginInvokeOnMainThread(delegate
                {
                    Tab2StopBusyCursor();
                });

                // The null guard keeps string.Format from throwing on a null format string while
                // the exception is being logged.
                string strTemp = string.Format(ConstantsDll.One ?? "", ex);
                LogDll.WriteErrorLog(" " + strTemp + " in VC.T1NT.001");
            }
        }
        #endregion

        /// <summary>
        /// Walks a tree of Node depth-first and appends every node with State 2 and itemFlag 2 or 3
        /// to the parallel lists. The lists stay index-aligned because each new name adds one entry
        /// to each list in the same block. Exceptions are logged and end the walk, so only the
        /// nodes before the failure are kept.
        /// </summary>
        public void GetSelectedItems(Node node)
        {
            try
            {
                // A Root with State 2 and no children stops the walk. Every other Root falls
                // through to the child loop without being recorded.
                if (node.Name == "Root")
                {
                    if (node.State == 2)
                    {
                        if (!node.HasChildren)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // A non-root node with children is recorded here and then still reaches the
                    // child loop, so its descendants are walked too.
                    if (node.HasChildren)
                    {
                        if (node.State == 2)
                        {
                            if (node.itemFlag == 2)
                            {
                                // A FullName already in inputListFin is not added again. This
                                // keeps the name, root, flag, index and GTake flag lists aligned.
                                if (!FindFileInInputListFin(node.FullName))
                                {
                                    ConstantsDll.inputListFin.Add(node.FullName);
                                    inputListFinRoot.Add(node.RootName);
                                    inputListFinFlag.Add(node.StrFlag);
                                    inputListFinFlagInt.Add(node.FileIndex);
                                    if (node.GFlag == 1)
                                    {
                                        inputListFinGTakeFlag.Add(1);
                                    }
                                    else
                                    {
                                        inputListFinGTakeFlag.Add(0);
                                    }
                                  
                                }

                                // This append sits outside the duplicate check, so a repeated node
                                // still adds its SubDir.
                                inputListFullDirPath.Add(node.SubDir);

                            }

                            // itemFlag 3 records the same fields as itemFlag 2, and also its Name
                            // in inputListFinGTakeName. That list therefore only counts itemFlag 3
                            // entries.
                            if (node.itemFlag == 3)
                            {
                                if (!FindFileInInputListFin(node.FullName))
                                {
                                    ConstantsDll.inputListFin.Add(node.FullName);
                                    inputListFinGTakeName.Add(node.Name);
                                    inputListFinRoot.Add(node.RootName);
                                    inputListFinFlag.Add(node.StrFlag);
                                    inputListFinFlagInt.Add(node.FileIndex);
                                    if (node.GFlag == 1)
                                    {
                                        inputListFinGTakeFlag.Add(1);
                                    }
                                    else
                                    {
                                        inputListFinGTakeFlag.Add(0);
                                    }
                                   
                                }

                                inputListFullDirPath.Add(node.SubDir);
                            }
                        }
                    }
                    else
                    {
                        // A leaf is recorded by the same rules as above, then the method returns
                        // at once, since a leaf has no children to visit.
                        if (node.State == 2)
                        {

                            if (node.itemFlag == 2)
                            {
                                if (!FindFileInInputListFin(node.FullName))
                                {
                                    ConstantsDll.inputListFin.Add(node.FullName);
                                    inputListFinRoot.Add(node.RootName);
                                    inputListFinFlag.Add(node.StrFlag);
                                    inputListFinFlagInt.Add(node.FileIndex);
                                    if (node.GFlag == 1)
                                    {
                                        inputListFinGTakeFlag.Add(1);
                                    }
                                    else
                                    {
                                        inputListFinGTakeFlag.Add(0);
                                    }
              
                                }

                                inputListFullDirPath.Add(node.SubDir);
                            }

                            if (node.itemFlag == 3)
                            {
                                if (!FindFileInInputListFin(node.FullName))
                                {
                                    ConstantsDll.inputListFin.Add(node.FullName);
                                    inputListFinGTakeName.Add(node.Name);
                                    inputListFinRoot.Add(node.RootName);
                                    inputListFinFlag.Add(node.StrFlag);
                                    inputListFinFlagInt.Add(node.FileIndex);
                                    if (node.GFlag == 1)
                                    {
                                        inputListFinGTakeFlag.Add(1);
                                    }
                                    else
                                    {
                                        inputListFinGTakeFlag.Add(0);
                                    }
                                }

                                inputListFullDirPath.Add(node.SubDir);
                            }
                        }

                        return;
                    }
                }

                // Recursion depth equals the tree depth. Each child is visited in leaf order.
                foreach (Node n in node.leaf)
                {
                    this.GetSelectedItems(n);
                }
            }
            catch (Exception ex)
            {
                string strTemp = string.Format(ConstantsDll.One, ex);

                LogDll.WriteErrorLog(" " + strTemp + " in VC.GSI.001");
            }
        }

        #region Spinner

        /// <summary>
        /// Unhides the indicator before starting it, so it is visible while it spins.
        /// </summary>
        public void Tab2ShowBusyCursor()
        {
            Tab2WaitCursor.Hidden = false;
            Tab2WaitCursor.StartAnimation(this);
        }

        /// <summary>
        /// Only stops the animation. Visibility is left as it is.
        /// </summary>
        public void Tab2StopBusyCursor()
        {
            Tab2WaitCursor.StopAnimation(this);
        }

        #endregion

        #region Tab3
        /// <summary>
        /// Builds the start and end dates from the year, month-name and day pop-ups. For example,
        /// 2021, "Mar" and "15" give 15 March 2021.
        /// </summary>
        public void GetTab3Date(ref DateTime SD, ref DateTime ED)
        {
            try
            {
                int intyear;
                int intmonth;
                int intday;

                intyear = int.Parse(SYear.SelectedItem.Title);
                intmonth = 1;

                // A month title not in this list leaves intmonth at 1, so it is read as January.
                switch (SMonth.SelectedItem.Title)
                {
                    case "Jan":
                        intmonth = 1;
                        break;
                    case "Feb":
                        intmonth = 2;
                        break;
                    case "Mar":
                        intmonth = 3;
                        break;
                    case "Apr":
                        intmonth = 4;
                        break;
                    case "May":
                        intmonth = 5;
                        break;
                    case "Jun":
                        intmonth = 6;
                        break;
                    case "Jul":
                        intmonth = 7;
                        break;
                    case "Aug":
                        intmonth = 8;
                        break;
                    case "Sep":
                        intmonth = 9;
                        break;
                    case "Oct":
                        intmonth = 10;
                        break;
                    case "Nov":
                        intmonth = 11;
                        break;
                    case "Dec":
                        intmonth = 12;
                        break;
                }

                // An invalid day for the month, such as Feb 30, throws here. The catch then logs
                // it and hands it on to the caller, leaving SD unchanged.
                intday = int.Parse(SDate.SelectedItem.Title);

                SD = new DateTime(intyear, intmonth, intday);


                intyear = int.Parse(EYear.SelectedItem.Title);
                intmonth = 1;
                switch (EMonth.SelectedItem.Title)
                {
                    case "Jan":
                        intmonth = 1;
                        break;
                    case "Feb":
                        intmonth = 2;
                        break;
                    case "Mar":
                        intmonth = 3;
                        break;
                    case "Apr":
                        intmonth = 4;
                        break;
                    case "May":
                        intmonth = 5;
                        break;
                    case "Jun":
                        intmonth = 6;
                        break;
                    case "Jul":
                        intmonth = 7;
                        break;
                    case "Aug":
                        intmonth = 8;
                        break;
                    case "Sep":
                        intmonth = 9;
                        break;
                    case "Oct":
                        intmonth = 10;
                        break;
                    case "Nov":
                        intmonth = 11;
                        break;
                    case "Dec":
                        intmonth = 12;
                        break;
                }

                // If the end date fails here, SD has already been written. With the shared fields
                // passed by reference, the start field is then updated but the end field is not.
                intday = int.Parse(EDate.SelectedItem.Title);
                ED = new DateTime(intyear, intmonth, intday);
            }
            catch (Exception ex)
            {
                string strlog = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strlog + " in GT3D01");
                // `throw;` passes the original exception and stack on to the caller after logging.
                throw;
            }

        }

        /// <summary>
        /// Copies the third page's filter options into ConstantsDll. It has no catch, so a date
        /// error reaches its caller.
        /// </summary>
        public void GETTab31SettingsS()
        {
            // When the master option is off, only Tab3Column1 is cleared. The sub-flags and
            // strings keep whatever values they had before.
            if (Tab31MainSettingS.State == NSCellStateValue.On)
            {
                ConstantsDll.Tab3Column1 = true;

                if (Tab31Date.State == NSCellStateValue.On)
                {
                    ConstantsDll.Tab3Column11 = true;

                    // The date range is written straight into the shared fields. If the dates
                    // cannot be read, the error goes up to the Next button, which shows it and
                    // stays on this page.
                    GetTab3Date(ref ConstantsDll.nsDate1, ref ConstantsDll.nsDate2);
                }
                else
                {
                    ConstantsDll.Tab3Column11 = false;
                }

                if (Tab31FromS.State == NSCellStateValue.On)
                {
                    ConstantsDll.Tab3Column12 = true;

                    // Filter text is read only when its checkbox is on. Otherwise strFromCtrl
                    // keeps its old value, and the same holds for the To and Subject strings
                    // below.
                    ConstantsDll.strFromCtrl = Tab31FromSText.StringValue;
                }
                else
                {
                    ConstantsDll.Tab3Column12 = false;
                }

                if (Tab31ToS.State == NSCellStateValue.On)
                {
                    ConstantsDll.Tab3Column13 = true;

                    ConstantsDll.strToCtrl = Tab31ToSText.StringValue;
                }
                else
                {
                    ConstantsDll.Tab3Column13 = false;
                }

                if (Tab31SubS.State == NSCellStateValue.On)
                {
                    ConstantsDll.Tab3Column14 = true;

                    ConstantsDll.strSubCtrl = Tab31SubSText.StringValue;
                }
                else
                {
                    ConstantsDll.Tab3Column14 = false;
                }
            }
            else
            {
                ConstantsDll.Tab3Column1 = false;
            }
        }

        /// <summary>
        /// Copies the field checkboxes into ConstantsDll's Tab31 flags. An exception is logged, not
        /// rethrown, so the flags set before the failure keep their new values and the rest keep
        /// their old ones.
        /// </summary>
        public void GETTab31Settings()
        {
            try
            {
                // Turning the master option off clears all eight flags at once, whatever the
                // sub-checkboxes show.
                if (Tab31MainSetting.State == NSCellStateValue.Off)
                {
                    ConstantsDll.Tab31Flag = false;
                    ConstantsDll.Tab31FromFlag = false;
                    ConstantsDll.Tab31ToFlag = false;
                    ConstantsDll.Tab31CcFlag = false;
                    ConstantsDll.Tab31SubFlag = false;
                    ConstantsDll.Tab31BodyFlag = false;
                    ConstantsDll.Tab31AttFlag = false;
                    ConstantsDll.Tab31TimeFlag = false;
                }
                else
                {
                    // With the master option on, each flag mirrors its own checkbox, set in order
                    // from From down to Time.
                    ConstantsDll.Tab31Flag = true;

                    if (Tab31From.State == NSCellStateValue.On)
                    {
                        ConstantsDll.Tab31FromFlag = true;
                    }
                    else
                    {
                        ConstantsDll.Tab31FromFlag = false;
                    }

                    if (Tab31To.State == NSCellStateValue.On)
                    {
                        ConstantsDll.Tab31ToFlag = true;
                    }
                    else
                    {
                        ConstantsDll.Tab31ToFlag = false;
                    }

                    if (Tab31Cc.State == NSCellStateValue.On)
                    {
                        ConstantsDll.Tab31CcFlag = true;
                    }
                    else
                    {
                        ConstantsDll.Tab31CcFlag = false;
                    }

                    if (Tab31Sub.State == NSCellStateValue.On)
                    {
                        ConstantsDll.Tab31SubFlag = true;
                    }
                    else
                    {
                        ConstantsDll.Tab31SubFlag = false;
                    }

                    if (Tab31Body.State == NSCellStateValue.On)
                    {
                        ConstantsDll.Tab31BodyFlag = true;
                    }
                    else
                    {
                        ConstantsDll.Tab31BodyFlag = false;
                    }

                    if (Tab31Att.State == NSCellStateValue.On)
                    {
                        ConstantsDll.Tab31AttFlag = true;
                    }
                    else
                    {
                        ConstantsDll.Tab31AttFlag = false;
                    }

                    if (Tab31Time.State == NSCellStateValue.On)
                    {
                        ConstantsDll.Tab31TimeFlag = true;
                    }
                    else
                    {
                        ConstantsDll.Tab31TimeFlag = false;
                    }
                }
            }
            catch (Exception ex)
            {
                string strlog = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strlog + " in VC.GT31S.001");
            }
        }

        #endregion
    }
}
