/*
 * Handles the checkbox actions of the Tab31 filter panel, releases every designer outlet, asks
 * before quitting and holds the nested ResizableHeaderView used as a coloured banner with a row of
 * menu buttons. Each Tab31 action reads one checkbox's State and turns its dependent controls on
 * or off. Tab31MainSettingSClick also drives the date group by calling Tab31DateClick itself while
 * keeping the date checkbox's value, so the user's choice is remembered. The small private
 * wrappers near the end each forward to one shared routine for Tab2 refresh, progress bars or
 * export status. The header view raises MenuItemClicked with the button's position in
 * ConstantsDll.titles.
 */
using System;
using System.Security.Cryptography;

using System.Linq;

using Foundation;
using AppKit;
using CoreGraphics;

using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Outlook;
using Aspose.Email.MessageConverters;
using Aspose.Email.Mime;
using Syncfusion.XlsIO;


using System.Security.Principal;

namespace MacMBoxExport
{
    public partial class ViewController
    : AppKit.NSViewController
    {
        #region EventHandlers

        /// <summary>
        /// Shows or greys out the whole date range (start and end day, month, year and their two
        /// labels) from the Tab31Date checkbox. Tab31MainSettingSClick also calls it directly,
        /// passing this as sender, to sync the date controls after changing the checkbox's Enabled
        /// or State.
        /// </summary>
        [Action("Tab31DateClick:")]
        void Tab31DateClick(NSObject sender)
        {
            if (Tab31Date.State == NSCellStateValue.On)
            {
                SDLabel.Enabled = true;
                EDLabel.Enabled = true;
                SDate.Enabled = true;
                EDate.Enabled = true;
                SMonth.Enabled = true;
                EMonth.Enabled = true;
                SYear.Enabled = true;
                EYear.Enabled = true;

                // The labels are recoloured as well as disabled so the user can see the date range
                // is inactive: black when on, light gray when off.
                SDLabel.TextColor = NSColor.Black;
                EDLabel.TextColor = NSColor.Black;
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

                SDLabel.TextColor = NSColor.LightGray;
                EDLabel.TextColor = NSColor.LightGray;
            }
        }

        /// <summary>
        /// The sender-side "from" text field is usable only while its checkbox is on; the to and
        /// subject pairs below follow the same pattern.
        /// </summary>
        [Action("Tab31FromSClick:")]
        void Tab31FromSClick(NSObject sender)
        {
            if (Tab31FromS.State == NSCellStateValue.Off)
            {
                Tab31FromSText.Enabled = false;
            }
            else
            {
                Tab31FromSText.Enabled = true;
            }
        }

        /// <summary>
        /// Enables or disables the seven field checkboxes (from, to, cc, subject, body,
        /// attachments, time) as one group from the Tab31MainSetting checkbox; their own states are
        /// left untouched.
        /// </summary>
        [Action("Tab31MainSettingClick:")]
        void Tab31MainSettingClick(NSObject sender)
        {
            if (Tab31MainSetting.State == NSCellStateValue.Off)
            {
                Tab31From.Enabled = false;
                Tab31To.Enabled = false;
                Tab31Cc.Enabled = false;
                Tab31Sub.Enabled = false;
                Tab31Body.Enabled = false;
                Tab31Att.Enabled = false;
                Tab31Time.Enabled = false;
            }
            else
            {
                Tab31From.Enabled = true;
                Tab31To.Enabled = true;
                Tab31Cc.Enabled = true;
                Tab31Sub.Enabled = true;
                Tab31Body.Enabled = true;
                Tab31Att.Enabled = true;
                Tab31Time.Enabled = true;
            }
        }

        /// <summary>
        /// Master switch for the search group: the from, to and subject checkboxes, their text
        /// fields and the date range. Turning it off disables the whole group but keeps each
        /// checkbox's value; turning it back on re-enables the checkboxes and lets each text field
        /// and the date range follow its own checkbox again.
        /// </summary>
        [Action("Tab31MainSettingSClick:")]
        void Tab31MainSettingSClick(NSObject sender)
        {
            // Off branch: every text field is disabled here no matter what its checkbox says, so
            // stale input in them is not usable while the group is off.
            if (Tab31MainSettingS.State == NSCellStateValue.Off)
            {
                Tab31FromS.Enabled = false;
                Tab31ToS.Enabled = false;
                Tab31SubS.Enabled = false;
                Tab31FromSText.Enabled = false;
                Tab31ToSText.Enabled = false;
                Tab31SubSText.Enabled = false;
                // The date checkbox's current value is saved before it is forced Off, so that
                // Tab31DateClick below sees Off and greys out all date fields.
                var tempFlag = false;

                if (Tab31Date.State == NSCellStateValue.Off)
                {
                    tempFlag = false;
                }
                else
                {
                    tempFlag = true;
                }

                // Order matters: the state must be Off before Tab31DateClick runs, or the date
                // fields would stay enabled while their checkbox is disabled.
                Tab31Date.State = NSCellStateValue.Off;
                Tab31Date.Enabled = false;
                Tab31DateClick(this);

                // The saved value is put back afterwards. For example, if Date was On it ends up
                // On but disabled, with its date fields still greyed because Tab31DateClick is not
                // run again.
                if (tempFlag == false)
                {
                    Tab31Date.State = NSCellStateValue.Off;
                }
                else
                {
                    Tab31Date.State = NSCellStateValue.On;
                }
            }
            else
            {
                Tab31FromS.Enabled = true;
                Tab31ToS.Enabled = true;
                Tab31SubS.Enabled = true;
                // Each text field is enabled only if its own checkbox is on, matching what
                // Tab31FromSClick, Tab31ToSClick and Tab31SubSClick do when clicked individually.
                if (Tab31FromS.State == NSCellStateValue.Off)
                {
                    Tab31FromSText.Enabled = false;
                }
                else
                {
                    Tab31FromSText.Enabled = true;
                }
                if (Tab31ToS.State == NSCellStateValue.Off)
                {
                    Tab31ToSText.Enabled = false;
                }
                else
                {
                    Tab31ToSText.Enabled = true;
                }
                if (Tab31SubS.State == NSCellStateValue.Off)
                {
                    Tab31SubSText.Enabled = false;
                }
                else
                {
                    Tab31SubSText.Enabled = true;
                }
                {
                    // Here the date state is not forced, so Tab31DateClick applies the remembered
                    // value: a checkbox left On while the group was off brings its date fields
                    // back on.
                    var tempFlag = false;

                    if (Tab31Date.State == NSCellStateValue.Off)
                    {
                        tempFlag = false;
                    }
                    else
                    {
                        tempFlag = true;
                    }

                    // The checkbox must be enabled again before the sync call, since the Off
                    // branch above left it disabled.
                    Tab31Date.Enabled = true;
                    Tab31DateClick(this);

                    // Puts the saved state back; the state was not changed in this branch, so the
                    // value stays as it was before the call.
                    if (tempFlag == false)
                    {
                        Tab31Date.State = NSCellStateValue.Off;
                    }
                    else
                    {
                        Tab31Date.State = NSCellStateValue.On;
                    }
                }
            }
        }

        /// <summary>
        /// Subject text field follows its checkbox in the same way as the from and to fields.
        /// </summary>
        [Action("Tab31SubSClick:")]
        void Tab31SubSClick(NSObject sender)
        {
            if (Tab31SubS.State == NSCellStateValue.Off)
            {
                Tab31SubSText.Enabled = false;
            }
            else
            {
                Tab31SubSText.Enabled = true;
            }
        }

        [Action("Tab31ToSClick:")]
        void Tab31ToSClick(NSObject sender)
        {
            if (Tab31ToS.State == NSCellStateValue.Off)
            {
                Tab31ToSText.Enabled = false;
            }
            else
            {
                Tab31ToSText.Enabled = true;
            }
        }
        #endregion

        /// <summary>
        /// Disposes each outlet object and sets its field to null. The null check on each one lets
        /// outlets that were never connected be skipped, and setting the field to null means a
        /// second call does nothing for outlets already released. After this runs, every outlet
        /// field listed here is null, so no handler in this file may touch the controls.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (ActLic != null)
            {
                ActLic.Dispose();
                ActLic = null;
            }

            if (BackButton != null)
            {
                BackButton.Dispose();
                BackButton = null;
            }

            if (CheckPDF1 != null)
            {
                CheckPDF1.Dispose();
                CheckPDF1 = null;
            }

            if (CheckPDF1Text1 != null)
            {
                CheckPDF1Text1.Dispose();
                CheckPDF1Text1 = null;
            }

            if (CheckPDF1Text2 != null)
            {
                CheckPDF1Text2.Dispose();
                CheckPDF1Text2 = null;
            }

            if (CheckPDF2 != null)
            {
                CheckPDF2.Dispose();
                CheckPDF2 = null;
            }


            if (CheckPDF3 != null)
            {
                CheckPDF3.Dispose();
                CheckPDF3 = null;
            }


            if (CheckPDF4 != null)
            {
                CheckPDF4.Dispose();
                CheckPDF4 = null;
            }


            // Each block below follows the same dispose-then-null pattern; the order of the blocks
            // does not change the result, since no block reads another outlet.
            if (DateRange != null)
            {
                DateRange.Dispose();
                DateRange = null;
            }


            if (ComboExportType != null)
            {
                ComboExportType.Dispose();
                ComboExportType = null;
            }

            if (ComboNameCon != null)
            {
                ComboNameCon.Dispose();
                ComboNameCon = null;
            }


            if (DateTypeA != null)
            {
                DateTypeA.Dispose();
                DateTypeA = null;
            }


            if (DateTypeR != null)
            {
                DateTypeR.Dispose();
                DateTypeR = null;
            }

            if (DestPathField != null)
            {
                DestPathField.Dispose();
                DestPathField = null;
            }

            if (EDate != null)
            {
                EDate.Dispose();
                EDate = null;
            }

            if (EDLabel != null)
            {
                EDLabel.Dispose();
                EDLabel = null;
            }

            if (EMonth != null)
            {
                EMonth.Dispose();
                EMonth = null;
            }

            if (ExImage != null)
            {
                ExImage.Dispose();
                ExImage = null;
            }

            if (ExImageLabel != null)
            {
                ExImageLabel.Dispose();
                ExImageLabel = null;
            }


            if (EYear != null)
            {
                EYear.Dispose();
                EYear = null;
            }


            if (FirstProgressBar != null)
            {
                FirstProgressBar.Dispose();
                FirstProgressBar = null;
            }

            if (NextButton != null)
            {
                NextButton.Dispose();
                NextButton = null;
            }


            if (PopupCellExportType != null)
            {
                PopupCellExportType.Dispose();
                PopupCellExportType = null;
            }


            if (PopupExportType != null)
            {
                PopupExportType.Dispose();
                PopupExportType = null;
            }

            if (PopupNameCon != null)
            {
                PopupNameCon.Dispose();
                PopupNameCon = null;
            }

            if (ProdNameLabelText1 != null)
            {
                ProdNameLabelText1.Dispose();
                ProdNameLabelText1 = null;
            }

            if (ProdNameLabelText2 != null)
            {
                ProdNameLabelText2.Dispose();
                ProdNameLabelText2 = null;
            }

            if (ProSettingText != null)
            {
                ProSettingText.Dispose();
                ProSettingText = null;
            }


            if (SDate != null)
            {
                SDate.Dispose();
                SDate = null;
            }

            if (SDLabel != null)
            {
                SDLabel.Dispose();
                SDLabel = null;
            }


            if (SingleCSV != null)
            {
                SingleCSV.Dispose();
                SingleCSV = null;
            }

            if (SMonth != null)
            {
                SMonth.Dispose();
                SMonth = null;
            }

            if (StopButton != null)
            {
                StopButton.Dispose();
                StopButton = null;
            }

            if (SYear != null)
            {
                SYear.Dispose();
                SYear = null;
            }

            // Tab1 controls are released here, including its file list table, its column and the
            // add and remove buttons.
            if (Tab1 != null)
            {
                Tab1.Dispose();
                Tab1 = null;
            }

            if (Tab1AddFiles != null)
            {
                Tab1AddFiles.Dispose();
                Tab1AddFiles = null;
            }

            if (Tab1AddFolder != null)
            {
                Tab1AddFolder.Dispose();
                Tab1AddFolder = null;
            }

            if (Tab1BusyCursor != null)
            {
                Tab1BusyCursor.Dispose();
                Tab1BusyCursor = null;
            }

            if (Tab1Remove != null)
            {
                Tab1Remove.Dispose();
                Tab1Remove = null;
            }

            if (Tab1RemoveAll != null)
            {
                Tab1RemoveAll.Dispose();
                Tab1RemoveAll = null;
            }

            if (Tab1Table != null)
            {
                Tab1Table.Dispose();
                Tab1Table = null;
            }

            if (Tab1TableColumn1 != null)
            {
                Tab1TableColumn1.Dispose();
                Tab1TableColumn1 = null;
            }

            if (Tab2 != null)
            {
                Tab2.Dispose();
                Tab2 = null;
            }

            if (Tab2StopButton != null)
            {
                Tab2StopButton.Dispose();
                Tab2StopButton = null;
            }

            if (Tab2Table != null)
            {
                Tab2Table.Dispose();
                Tab2Table = null;
            }

            if (Tab2TableColumn1 != null)
            {
                Tab2TableColumn1.Dispose();
                Tab2TableColumn1 = null;
            }


            if (Tab2WaitCursor != null)
            {
                Tab2WaitCursor.Dispose();
                Tab2WaitCursor = null;
            }

            if (Tab2WaitMessage != null)
            {
                Tab2WaitMessage.Dispose();
                Tab2WaitMessage = null;
            }

            if (Tab2WaitMessage2 != null)
            {
                Tab2WaitMessage2.Dispose();
                Tab2WaitMessage2 = null;
            }

            // Tab31 and every control the filter handlers above use are released in this run of
            // blocks; those handlers would fail if they ran afterwards.
            if (Tab3 != null)
            {
                Tab3.Dispose();
                Tab3 = null;
            }

            if (Tab31 != null)
            {
                Tab31.Dispose();
                Tab31 = null;
            }


            if (Tab31Att != null)
            {
                Tab31Att.Dispose();
                Tab31Att = null;
            }

            if (Tab31Body != null)
            {
                Tab31Body.Dispose();
                Tab31Body = null;
            }


            if (Tab31Cc != null)
            {
                Tab31Cc.Dispose();
                Tab31Cc = null;
            }

            if (Tab31Date != null)
            {
                Tab31Date.Dispose();
                Tab31Date = null;
            }


            if (Tab31From != null)
            {
                Tab31From.Dispose();
                Tab31From = null;
            }

            if (Tab31FromS != null)
            {
                Tab31FromS.Dispose();
                Tab31FromS = null;
            }

            if (Tab31FromSText != null)
            {
                Tab31FromSText.Dispose();
                Tab31FromSText = null;
            }

            if (Tab31MainSetting != null)
            {
                Tab31MainSetting.Dispose();
                Tab31MainSetting = null;
            }

            if (Tab31MainSettingS != null)
            {
                Tab31MainSettingS.Dispose();
                Tab31MainSettingS = null;
            }

            if (Tab31Sub != null)
            {
                Tab31Sub.Dispose();
                Tab31Sub = null;
            }

            if (Tab31SubS != null)
            {
                Tab31SubS.Dispose();
                Tab31SubS = null;
            }

            if (Tab31SubSText != null)
            {
                Tab31SubSText.Dispose();
                Tab31SubSText = null;
            }

            if (Tab31Time != null)
            {
                Tab31Time.Dispose();
                Tab31Time = null;
            }

            if (Tab31To != null)
            {
                Tab31To.Dispose();
                Tab31To = null;
            }

            if (Tab31ToS != null)
            {
                Tab31ToS.Dispose();
                Tab31ToS = null;
            }


            if (Tab31ToSText != null)
            {
                Tab31ToSText.Dispose();
                Tab31ToSText = null;
            }


            if (Tab3Box2 != null)
            {
                Tab3Box2.Dispose();
                Tab3Box2 = null;
            }

            if (Tab3Box2DestBrowseButton != null)
            {
                Tab3Box2DestBrowseButton.Dispose();
                Tab3Box2DestBrowseButton = null;
            }

            if (Tab3Box2DestEdit != null)
            {
                Tab3Box2DestEdit.Dispose();
                Tab3Box2DestEdit = null;
            }

            if (Tab3Box2DestText != null)
            {
                Tab3Box2DestText.Dispose();
                Tab3Box2DestText = null;
            }

            if (Tab3Box2THelp != null)
            {
                Tab3Box2THelp.Dispose();
                Tab3Box2THelp = null;
            }


            if (Tab3Box3 != null)
            {
                Tab3Box3.Dispose();
                Tab3Box3 = null;
            }

            if (Tab3Box3C1 != null)
            {
                Tab3Box3C1.Dispose();
                Tab3Box3C1 = null;
            }

            if (Tab3Box3C2 != null)
            {
                Tab3Box3C2.Dispose();
                Tab3Box3C2 = null;
            }

            if (Tab3Box3Text != null)
            {
                Tab3Box3Text.Dispose();
                Tab3Box3Text = null;
            }


            // The Tab3Box4 group of fields (host, port, email, password) is released in full,
            // labels and inputs alike.
            if (Tab3Box4 != null)
            {
                Tab3Box4.Dispose();
                Tab3Box4 = null;
            }

            if (Tab3Box4Check != null)
            {
                Tab3Box4Check.Dispose();
                Tab3Box4Check = null;
            }

            if (Tab3Box4EditEmail != null)
            {
                Tab3Box4EditEmail.Dispose();
                Tab3Box4EditEmail = null;
            }

            if (Tab3Box4EditHost != null)
            {
                Tab3Box4EditHost.Dispose();
                Tab3Box4EditHost = null;
            }

            if (Tab3Box4EditPass != null)
            {
                Tab3Box4EditPass.Dispose();
                Tab3Box4EditPass = null;
            }

            if (Tab3Box4EditPassword != null)
            {
                Tab3Box4EditPassword.Dispose();
                Tab3Box4EditPassword = null;
            }

            if (Tab3Box4EditPort != null)
            {
                Tab3Box4EditPort.Dispose();
                Tab3Box4EditPort = null;
            }

            if (Tab3Box4TeaxPass != null)
            {
                Tab3Box4TeaxPass.Dispose();
                Tab3Box4TeaxPass = null;
            }

            if (Tab3Box4Text != null)
            {
                Tab3Box4Text.Dispose();
                Tab3Box4Text = null;
            }

            if (Tab3Box4TextEmail != null)
            {
                Tab3Box4TextEmail.Dispose();
                Tab3Box4TextEmail = null;
            }

            if (Tab3Box4TextHost != null)
            {
                Tab3Box4TextHost.Dispose();
                Tab3Box4TextHost = null;
            }


            if (Tab3Box4TextPort != null)
            {
                Tab3Box4TextPort.Dispose();
                Tab3Box4TextPort = null;
            }


            if (Tab3Check2ProFlag1 != null)
            {
                Tab3Check2ProFlag1.Dispose();
                Tab3Check2ProFlag1 = null;
            }


            if (Tab3ProSet != null)
            {
                Tab3ProSet.Dispose();
                Tab3ProSet = null;
            }


            if (Tab4 != null)
            {
                Tab4.Dispose();
                Tab4 = null;
            }

            if (Tab4DefaultFolder != null)
            {
                Tab4DefaultFolder.Dispose();
                Tab4DefaultFolder = null;
            }


            if (Tab4FileCount != null)
            {
                Tab4FileCount.Dispose();
                Tab4FileCount = null;
            }


            if (Tab4ProgressBar != null)
            {
                Tab4ProgressBar.Dispose();
                Tab4ProgressBar = null;
            }


            if (Tab4Table != null)
            {
                Tab4Table.Dispose();
                Tab4Table = null;
            }

            if (Tab4TableColumn1 != null)
            {
                Tab4TableColumn1.Dispose();
                Tab4TableColumn1 = null;
            }

            if (Tab4TableColumn2 != null)
            {
                Tab4TableColumn2.Dispose();
                Tab4TableColumn2 = null;
            }

            if (Tab4TableColumn3 != null)
            {
                Tab4TableColumn3.Dispose();
                Tab4TableColumn3 = null;
            }

            if (Tab4TableColumn4 != null)
            {
                Tab4TableColumn4.Dispose();
                Tab4TableColumn4 = null;
            }


            // TabView is released last.
            if (TabView != null)
            {
                TabView.Dispose();
                TabView = null;
            }
        }
        /// <summary>
        /// Shows a modal warning alert asking whether to exit and records the answer in exitFlag as
        /// well as returning it.
        /// </summary>
        private bool PromptForExitApp()
        {
            var ConfirmAlert = new NSAlert
            {
                MessageText = "Exit Application",
                InformativeText = "Are you sure, you want to exit the application?",
                AlertStyle = NSAlertStyle.Warning,
                Icon = NSImage.ImageNamed(NSImageName.StopProgressFreestandingTemplate)
            };

            // Button order sets the response codes: AppKit numbers the buttons from 1000 in the
            // order they are added, so "No" is 1000 and "Yes" is 1001.
            ConfirmAlert.AddButton("No");
            ConfirmAlert.AddButton("Yes");

            var response = ConfirmAlert.RunModal();
            // Only 1000 ("No") counts as a refusal. Any other response, including "Yes" (1001),
            // sets exitFlag to true and returns true.
            if (response == 1000)
            {
                exitFlag = false;
                return false;
            }
            else
            {
                exitFlag = true;
                return true;
            }
        }

        /// <summary>
        /// Gives event-driven callers a named entry point that hands the work to
        /// ScheduleTab4ColumnResize.
        /// </summary>
        private void ScheduleTab4ColumnResizeFromEvent()
        {
            ScheduleTab4ColumnResize();
        }

        /// <summary>
        /// Runs the Tab4 column fit. It clears tab4ResizePending at the start, so a resize
        /// requested during or after this pass can be scheduled again.
        /// </summary>
        private void ResizeTab4ColumnsOnWindowResize()
        {
            tab4ResizePending = false;
            try
            {
                // Layout is forced on the view and on the table's scroll view first, so their
                // frames reflect the new window size before the columns are measured; both use
                // null-conditional calls and skip missing views.
                View?.LayoutSubtreeIfNeeded();
                Tab4Table?.EnclosingScrollView?.LayoutSubtreeIfNeeded();
                // The stored width is reset to 0 just before ResizeTab4ColumnsToFit, so any value
                // that method reads from tab4LastAvailableWidth comes from this pass.
                tab4LastAvailableWidth = 0;
                ResizeTab4ColumnsToFit();
            }
            catch (Exception Exc)
            {
                // Any exception is logged with the VC.ST4CR tag and not rethrown, so a failed
                // column fit does not interrupt the resize event.
                Log.WriteErrorLog(" " + Exc + " in VC.ST4CR");
            }
        }

        /// <summary>
        /// Counter updates and the debounced status update below both end in
        /// Tab2ScanInProgressStatusUpdate.
        /// </summary>
        private void UpdateTab2Counters()
        {
            Tab2ScanInProgressStatusUpdate();
        }

        /// <summary>
        /// These refresh wrappers (notification, file change, resort, deferred) all call the same
        /// RefreshTab2.
        /// </summary>
        private void RefreshTab2FromNotification()
        {
            RefreshTab2();
        }

        private void RefreshTab2OnFilesChanged()
        {
            RefreshTab2();
        }

        private void UpdateTab2StatusDebounced()
        {
            Tab2ScanInProgressStatusUpdate();
        }

        private void RefreshTab2OnResort()
        {
            RefreshTab2();
        }

        private void RefreshTab2OnDeferred()
        {
            RefreshTab2();
        }

        /// <summary>
        /// Hide-progress wrappers for mode change, refresh, Tab2 refresh and the start and end of
        /// email export all call HideFirstProgressBar.
        /// </summary>
        private void HideFirstProgressBarOnModeChange()
        {
            HideFirstProgressBar();
        }

        /// <summary>
        /// Export completion is split into two calls: this one updates the final status and
        /// CompleteExportOnExport runs OnExportComplete. The email pairs further down repeat the
        /// same split.
        /// </summary>
        private void UpdateFinalStatusOnExport()
        {
            UpdateExportStatusOnComplete();
        }

        private void CompleteExportOnExport()
        {
            OnExportComplete();
        }

        private void HideFirstProgressBarOnRefresh()
        {
            HideFirstProgressBar();
        }

        private void UpdateIntermediateProgressBarOnExport()
        {
            UpdateIntermediateProgressBar();
        }

        /// <summary>
        /// Tab4 status wrappers for export start, destination change, type change and the email
        /// exports all call UpdateExportStatus.
        /// </summary>
        private void UpdateTab4StatusOnFileExportStart()
        {
            UpdateExportStatus();
        }

        private void UpdateTab4StatusOnFileExportDestChange()
        {
            UpdateExportStatus();
        }

        private void UpdateTab4StatusOnFileExportTypeChange()
        {
            UpdateExportStatus();
        }

        private void HideFirstProgressBarOnTab2Refresh()
        {
            HideFirstProgressBar();
        }

        private void UpdateIntermediateProgressBarOnTab2()
        {
            UpdateIntermediateProgressBar();
        }

        private void UpdateTab4StatusOnEmailExport()
        {
            UpdateExportStatus();
        }

        private void UpdateTab4StatusOnEmailExportAll()
        {
            UpdateExportStatus();
        }

        /// <summary>
        /// Progress updates from Tab2 go to UpdateProgressBar, while the intermediate wrappers
        /// above go to UpdateIntermediateProgressBar.
        /// </summary>
        private void UpdateProgressBarOnTab2ProgressUpdate()
        {
            UpdateProgressBar();
        }

        private void HideFirstProgressBarOnEmailStart()
        {
            HideFirstProgressBar();
        }

        private void UpdateFinalStatusOnEmailComplete()
        {
            UpdateExportStatusOnComplete();
        }

        private void CompleteOnEmailComplete()
        {
            OnExportComplete();
        }

        private void HideFirstProgressBarOnEmailEnd()
        {
            HideFirstProgressBar();
        }

        private void UpdateFinalStatusOnEmailAllComplete()
        {
            UpdateExportStatusOnComplete();
        }

        private void CompleteOnEmailAllComplete()
        {
            OnExportComplete();
        }

        #region Private Classes
        private sealed partial class ResizableHeaderView : NSView
        {
            /// <summary>
            /// Upper band holding the icon, title and subtitle; its frame and that of menuView are
            /// laid out by UpdateFrames.
            /// </summary>
            private readonly NSView topView;
            /// <summary>
            /// Lower band that holds the menu buttons.
            /// </summary>
            private readonly NSView menuView;
            private readonly NSImageView iconView;
            private readonly NSTextField titleLabel;
            private readonly NSTextField subtitleLabel;
            /// <summary>
            /// One button per entry of ConstantsDll.titles, kept in the same order.
            /// </summary>
            private readonly NSButton[] menuButtons;

            /// <summary>
            /// Raised with the zero-based index of the clicked button in ConstantsDll.titles.
            /// </summary>
            public event Action<int> MenuItemClicked;

            private readonly nfloat[] textWidths = { 40, 65, 70, 35, 65, 60 };

            public ResizableHeaderView(CGRect frame) : base(frame)
            {
                // The view is layer-backed, like its two coloured bands.
                WantsLayer = true;

                // Top band is a solid blue band; the menu band below it is light blue.
                topView = CreateColoredView(NSColor.FromRgb(5, 122, 236));

                menuView = CreateColoredView(NSColor.FromRgb(154, 217, 234));

                // The icon is scaled proportionally and anchored top-left, so a wider or taller
                // frame does not distort it.
                iconView = new NSImageView
                {
                    Image = LoadResourceImage(ConstantsDll.FIVE09),
                    ImageScaling = NSImageScale.ProportionallyUpOrDown,
                    ImageAlignment = NSImageAlignment.TopLeft
                };
                topView.AddSubview(iconView);

                // Title and subtitle are white bold text in 20 and 12 point; a null constant would
                // show as empty text through CreateLabel.
                titleLabel = CreateLabel(ConstantsDll.PRODUCTNAMEFORIMAGE1,
                                         NSColor.White,
                                         NSFont.BoldSystemFontOfSize(20));
                subtitleLabel = CreateLabel(ConstantsDll.PRODUCTNAMEFORIMAGE2,
                                            NSColor.White,
                                            NSFont.BoldSystemFontOfSize(12));
                topView.AddSubview(titleLabel);
                topView.AddSubview(subtitleLabel);

                // Builds the menu buttons. ToArray forces the lazy Select to run now, so every
                // button is created, wired and added to menuView before the constructor continues;
                // without it none would exist.
                menuButtons = ConstantsDll.titles
                    .Select((title, index) => {
                        // Images are paired by index only while imageNames has an entry. For
                        // example, with six titles and four image names, buttons 4 and 5 get a
                        // null image and their position is set to NoImage.
                        var image = index < ConstantsDll.imageNames.Length
                            ? LoadResourceImage(ConstantsDll.imageNames[index])
                            : null;

                        var button = new NSButton
                        {
                            Title = title,
                            Image = image,
                            ImagePosition = image != null
                                ? NSCellImagePosition.ImageLeft
                                : NSCellImagePosition.NoImage,
                            ImageScaling = NSImageScale.ProportionallyUpOrDown,
                            Bordered = false,
                            Transparent = false,
                            ToolTip = title
                        };

                        // The attributed title replaces the plain Title text with black 12 point
                        // bold. The range length is title.Length, which counts UTF-16 units, the
                        // same unit NSString uses.
                        var attributedTitle = new NSMutableAttributedString(title);
                        NSRange range = new NSRange(0, title.Length);
                        attributedTitle.AddAttribute(NSStringAttributeKey.ForegroundColor,
                                                     NSColor.Black, range);
                        attributedTitle.AddAttribute(NSStringAttributeKey.Font,
                                                     NSFont.BoldSystemFontOfSize(12), range);
                        button.Cell.AttributedTitle = attributedTitle;

                        button.SetButtonType(NSButtonType.MomentaryPushIn);
                        // Each lambda captures its own index from Select, so every button reports
                        // its own position when pressed.
                        button.Activated += (sender, args) => {
                            MenuItemClicked?.Invoke(index);
                        };

                        menuView.AddSubview(button);
                        return button;
                    })
                    .ToArray();

                // Both bands are added before UpdateFrames, so it can lay out both at once.
                AddSubview(topView);
                AddSubview(menuView);

                UpdateFrames();
            }

            /// <summary>
            /// WantsLayer is set first in the initializer so the view has a backing layer. The
            /// nested Layer initializer sets a property on that existing layer rather than
            /// assigning a new one, so it needs the layer to exist already.
            /// </summary>
            private static NSView CreateColoredView(NSColor color)
            {
                return new NSView {
                    WantsLayer = true,
                    Layer = { BackgroundColor = color.CGColor }
                };
            }

            /// <summary>
            /// Builds a static label: not editable, not selectable, no border or background. A null
            /// text becomes an empty string.
            /// </summary>
            private static NSTextField CreateLabel(string text, NSColor color, NSFont font)
            {
                var label = new NSTextField();
                label.StringValue = text ?? string.Empty;
                label.Editable = false;
                label.Selectable = false;
                label.Bordered = false;
                label.DrawsBackground = false;
                label.TextColor = color;
                label.Font = font;
                label.Alignment = NSTextAlignment.Left;
                return label;
            }

            /// <summary>
            /// Looks in the main bundle for the named resource with the ConstantsDll.FIVE04
            /// extension and loads it from that path. If no path is found it falls back to
            /// NSImage.ImageNamed, which gives null when no image has that name.
            /// </summary>
            private static NSImage LoadResourceImage(string name)
            {
                var path = NSBundle.MainBundle.PathForResource(name, ConstantsDll.FIVE04);
                if (string.IsNullOrEmpty(path))
                    return NSImage.ImageNamed(name);

                return new NSImage(path);
            }

            /// <summary>
            /// base.Layout runs first, then the subviews are placed again for the current bounds.
            /// </summary>
            public override void Layout()
            {
                base.Layout();
                UpdateFrames();
            }

            /// <summary>
            /// SetFrameSize can run before the constructor body has assigned topView and menuView,
            /// for example during base(frame); the null check keeps UpdateFrames from running on
            /// missing views then.
            /// </summary>
            public override void SetFrameSize(CGSize newSize)
            {
                base.SetFrameSize(newSize);
                if (topView != null && menuView != null)
                    UpdateFrames();
            }
        }
        #endregion
    }
}
