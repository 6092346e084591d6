/*
 * Exports each mailbox listed in ConstantsDll.inputListFin off the main thread and sends every
 * window update through BeginInvokeOnMainThread. Each mailbox takes one of two paths, chosen by
 * inputListFinGTakeFlag. With flag 0, every message is exported into a single folder. Otherwise,
 * each message is exported once into the first selected folder it belongs to and then copied into
 * the other selected folders. Both paths share the ConstantsDll statics: the reader, the current
 * message and the counters. They also share the per-file lists indexed by iFileCount, which
 * SkipInputFile keeps aligned when a mailbox is skipped. ThreadInitializaion and StartWorkTimer
 * run before the loop; StopWorkTimer, the end time and the saved log close the run.
 */
using System;
using Foundation;
using AppKit;
using MacMBoxExport;
using System.Timers;
using System.Collections.Generic;
using System.IO;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Mapi;
using Aspose.Email;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		/// <summary>
		/// Every way out of this method stops the work timer and sets ConstantsDll.endTime: the
		/// early return, the normal finish, and either catch block.
		/// </summary>
		public void ThreadRunFunc()
		{
			string cpuType = string.Empty;
			string deviceType = string.Empty;
			string macId = string.Empty;
			string serialNumber = string.Empty;

			DateTime dt = DateTime.Now;
			// The format gives day, short month name, year and 24-hour time. It uses local time,
			// and the month name follows the current culture.
			ConstantsDll.startTime = dt.ToString("dd MMM yyyy HH:mm:ss");

			// Errors from these hardware queries are swallowed, so the export starts even when
			// they fail.
			try
			{
				Constants.class1Obj.IsAppleSiliconHardware();
				Constants.class1Obj.GetMcInfoSw(ref cpuType, ref deviceType, ref macId, ref serialNumber);
			}
			catch
			{ }
			try
			{
				// ThreeFour is read inside this try, so an exception it raises goes to the outer
				// catch and ends the run with the normal completion steps.
				_ = ConstantsDll.ThreeFour;
				ThreadInitializaion();
				
				// destinationFilePath is set again for each mailbox, from strDestFilePath.
				string destinationFilePath = "";
				StartWorkTimer();
				try
				{
					// strTempPath goes to FourZero by ref, so it may come back changed. That value
					// is then passed to every FourEight call and deleted at the end.
					string strTempPath = Path.GetTempPath();
					
					// When FourZero returns 3, the export ends before any file is touched. The
					// alert runs on the main thread, as AppKit asks, and the same completion
					// steps as a normal finish still run, so the UI leaves its busy state and an
					// end time is recorded.
					if (Constants.class1Obj.FourZero(ref strTempPath) == 3)
					{
						// InvokeOnMainThread waits for the block to finish, so the worker stays
						// here until the alert is dismissed. Only then does it queue the
						// completion steps.
						InvokeOnMainThread(() =>
						{
							var alert = new NSAlert
							{
								AlertStyle = NSAlertStyle.Critical,
								Icon = NSImage.ImageNamed(NSImageName.Computer),
								MessageText = ConstantsDll.EightOne
							};

							alert.RunModal();
						});

						// Blocks queued with BeginInvokeOnMainThread run on the main thread in the
						// order they were queued. Hiding the bar therefore comes before the
						// completion status and OnExportComplete.
						BeginInvokeOnMainThread(() =>
						{
							HideFirstProgressBar();
						});

						BeginInvokeOnMainThread(() =>
						{
							UpdateExportStatusOnComplete();
						});

						BeginInvokeOnMainThread(() =>
						{
							OnExportComplete();
						});

						StopWorkTimer();

						dt = DateTime.Now;
						ConstantsDll.endTime = dt.ToString("dd MMM yyyy HH:mm:ss");

						// Returning here skips the SavingLog.txt save at the end of the method.
						return;
					}

					// iFileCount is the position of FilePathItem in inputListFinGTakeFlag,
					// inputListFinRoot and the per-file count lists. SkipInputFile and the end of
					// this body each step it by one.
					foreach (var FilePathItem in ConstantsDll.inputListFin) // For each file
					{
						// StopFlag is checked before each mailbox. After a break, the temp-path
						// cleanup and the completion steps below still run.
						if (ConstantsDll.StopFlag)
						{
							break;
						}

						if (inputListFinGTakeFlag[ConstantsDll.iFileCount] == 0)
						{
							ConstantsDll.IntermediateProgress = 0;
							string filename1 = "";
							string filewithoutext = " ";
							try
							{
								//	In FilePath we have file with Extension
								FileInfo fInfo = new FileInfo(FilePathItem);
								filename1 = fInfo.Name; // Extract Filename Without Path
								string extension = fInfo.Extension;
								// An empty mailbox is skipped. FileInfo.Length throws when the
								// path is not an existing file, and the catch below then skips the
								// mailbox as well.
								if (fInfo.Length <= 0)
								{
									SkipInputFile();
									continue;
								}
								// This strips the extension from the name: "Inbox.mbox" with
								// extension ".mbox" gives "Inbox". A name with no extension has
								// Extension "" and stays as it is.
								filewithoutext = filename1.Remove(filename1.Length - extension.Length, extension.Length);
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th336");
								SkipInputFile();
								continue;
							}

							string absolutefilename = "";
							try
							{
								// An index past the end of inputListFinRoot throws here, and the
								// mailbox is skipped.
								absolutefilename = inputListFinRoot[ConstantsDll.iFileCount];
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th336");
								SkipInputFile();
								continue;
							}

							destinationFilePath = ConstantsDll.strDestFilePath;

							try
							{
								// With an empty root entry, messages go straight into
								// strDestFilePath, with no per-mailbox subfolder.
								if (absolutefilename.Length > 0)
								{
									destinationFilePath = destinationFilePath + "/" + absolutefilename + "/" + filewithoutext;
								}

								// If the last ten characters, lowercased, equal NineOne, they are
								// cut off the path. A path shorter than ten characters makes
								// Substring throw, and the mailbox is skipped.
								if (destinationFilePath.Substring(destinationFilePath.Length - 10).ToLower() == ConstantsDll.NineOne)
								{
									destinationFilePath = destinationFilePath.Remove(destinationFilePath.Length - 10);
								}

								Directory.CreateDirectory(destinationFilePath);
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th362");
								SkipInputFile();
								continue;
							}

							string strTempEmlFilePath = "";
							try
							{
								// This starting value is replaced for each exported message below.
								// The cleanup after the loop removes whichever value was set last.
								strTempEmlFilePath = destinationFilePath + ConstantsDll.FiveSeven;
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th362");
							}

							try
							{
								Directory.Exists(destinationFilePath);
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th339");
							}

							// These are cleared before seven runs so values from the previous
							// mailbox don't carry over. From here on, MBoxSRObj and fileStreamObj
							// are dereferenced, including at the close after the message loop.
							ConstantsDll.MBoxSRObj = null;
							ConstantsDll.fileStreamObj = null;
							ConstantsDll.mailMessageObj = null;
							ConstantsDll.mboxLoadOptions = new MboxLoadOptions();

							try
							{
								// A false result from seven skips the mailbox with the empty-file
								// status row.
								if (!Constants.class1Obj.seven(FilePathItem))
								{
									SkipInputFile();
									continue;
								}
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th340");
								SkipInputFile();
								continue;
							}

							
							try
							{
								// Rows are inserted at iFileCount, not appended, matching
								// SkipInputFile. Later code overwrites them by that same index.
								ConstantsDll.TotMailCountList.Insert(ConstantsDll.iFileCount, ConstantsDll.iTotalMailCount);
								Constants.class1Obj.GetTotalMailsCount();
								ExportedStatusList.Insert(ConstantsDll.iFileCount, ConstantsDll.FiveFive);
								ConstantsDll.TotExportedCountList.Insert(ConstantsDll.iFileCount, 0);
								ConstantsDll.TotDupCountList.Insert(ConstantsDll.iFileCount, 0);

								iFileCountForDispaly = iFileCountForDispaly + 1;

								// The zero check avoids dividing by a total of zero.
								if (ConstantsDll.iTotalMailCount <= 0)
								{
									ConstantsDll.IntermediateProgressValue = 0;
								}
								else
								{
									ConstantsDll.IntermediateProgressValue = (ConstantsDll.ProgressValue / ConstantsDll.iTotalMailCount);
								}
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th341");
								continue;
							}

							// This retry loop calls eight until it returns false or throws
							// nothing. While the condition below holds, the counter allows twelve
							// failing calls: the break comes when xyz has reached 11. When it
							// doesn't hold, the current message is cleared, which ends the message
							// loop at once.
							bool xy = true;
							int xyz = 0;
							while (xy == true)
							{
								try
								{
									if (Constants.class1Obj.eight())
										throw new IOException("The next message could not be read");
									xy = false;
									break;
								}
								catch (Exception ex)
								{
									string ms = string.Format(ConstantsDll.One, ex);
									LogDll.WriteErrorLog(" " + ms + " in VC.Th342");

									// Retries continue only while no total is known (a total of 0)
									// or some counted messages are not yet exported. For example,
									// with 40 counted and 40 exported, the first failure stops
									// reading.
									if ((ConstantsDll.iTotalMailCount == 0) || (((ConstantsDll.iTotalMailCount - ConstantsDll.iExportedMailCount) > 0)))
									{
										if (xyz > 10)
										{
											xy = false;
											break;
										}
									}
									else
									{
										ConstantsDll.mailMessageObj = null;
										xy = false;
										break;
									}
								}
								xyz = xyz + 1;
							}

							// These counters start again for each mailbox. The 25-message cap and
							// the retry checks compare against iExportedMailCount.
							int indexLoops = 0;
							ConstantsDll.iExportedMailCount = 0; //store the count of data separatelty for each mail in the add to .inputListFin	
							iTotFailedEmailsCount = 0;
							dupCount = 0;

							// The loop runs while a current message is loaded. Each pass moves on
							// through ReadNextMessage, through eight, or by breaking out.
							while (ConstantsDll.mailMessageObj != null)
							{
								try
								{
									// When strProductType equals Three, at most 25 messages are
									// exported from each mailbox.
									if (strProductType == ConstantsDll.Three)
										if (ConstantsDll.iExportedMailCount >= 25)
											break;

									if (ConstantsDll.StopFlag)
										break;

									indexLoops = indexLoops + 1;
									MapiMessage mapiMessageObj = null;

									string MDFileName = "";
									string emlname = "";
									try
									{
										// A FourFour result of 3 counts the message as a
										// duplicate. The continue below jumps past the retry loop
										// and the progress updates at the end of this pass,
										// because ReadNextMessage has already advanced.
										if (Constants.class1Obj.FourFour(ref mapiMessageObj, ref strMD5EMLS) == 3)
										{
											dupCount = dupCount + 1;
											ConstantsDll.TotDupCountList[ConstantsDll.iFileCount] = dupCount;
											ConstantsDll.mailMessageObj = ConstantsDll.MBoxSRObj.ReadNextMessage();
											if (ConstantsDll.StopFlag)
												break;
											continue;
										}
										else if (Constants.class1Obj.FourFourOne(ref mapiMessageObj, ConstantsDll.nsDate1, ConstantsDll.nsDate2) == 3)
										{
											// A FourFourOne result of 3, given nsDate1 and
											// nsDate2, skips the message without counting it as
											// duplicate or exported.
											ConstantsDll.mailMessageObj = ConstantsDll.MBoxSRObj.ReadNextMessage();
											if (ConstantsDll.StopFlag)
												break;
											continue;
										}

										emlname = Constants.class1Obj.GetSavingName(mapiMessageObj, ConstantsDll.mailMessageObj, indexLoops, SelectedNamingCon);
									}
									catch (Exception ex)
									{
										string ms = string.Format(ConstantsDll.One, ex);
										LogDll.WriteErrorLog(" " + ms + " in VC.Th343");
										LogDll.WriteErrorLog("Source File: " + FilePathItem + "  Message Index: " + ConstantsDll.iExportedMailCount);
										// On an error before a name exists, eight is called once
										// without retries. The continue then jumps past the retry
										// loop and the progress updates.
										Constants.class1Obj.eight();
										continue;
									}
									// FourFive builds MDFileName through its ref argument from the
									// destination, the mailbox name and the saving name.
									Constants.class1Obj.FourFive(destinationFilePath, ref MDFileName, filewithoutext, emlname);// To Validate for File Path Inexistent


									if (Constants.class1Obj.FourSix(MDFileName) == -1)
									{
										// A FourSix result of -1 skips the message; any file at
										// MDFileName is left in place.
										ConstantsDll.mailMessageObj = ConstantsDll.MBoxSRObj.ReadNextMessage();
										continue;
									}

									string strError = "";
									// When twonine returns false, the message is skipped and any
									// file already written at MDFileName is removed.
									if (!Constants.class1Obj.twonine(ref strError, MDFileName))
									{
										ConstantsDll.mailMessageObj = ConstantsDll.MBoxSRObj.ReadNextMessage();
										if (System.IO.File.Exists(MDFileName))
											System.IO.File.Delete(MDFileName);
										continue;
									}

									// strError names the output file, and its bare name labels the
									// attachments folder. For example, ".../Hello.pdf" gives
									// ".../Hello attachments" under destinationFilePath.
									string tx = Path.GetFileNameWithoutExtension(strError);
									strTempEmlFilePath = System.IO.Path.Combine(destinationFilePath, tx + " attachments");

									// The folder is created only for messages that have
									// attachments.
									if (ConstantsDll.mailMessageObj.Attachments.Count > 0)
										Directory.CreateDirectory(strTempEmlFilePath);

									// A status of 500 (no PDF) skips the message and deletes
									// MDFileName, a status of 102 (page images failed) skips it and
									// keeps the file, and any other status counts as exported.
									int iExportStatus = Constants.class1Obj.FourEight(MDFileName, mapiMessageObj, strTempPath, ConstantsDll.bSelectedChcekBox1Val, strListExt, ConstantsDll.bSelectedChcekBox3Val, strTempEmlFilePath, strError, ConstantsDll.bSelectedChcekBox4Val, strProductType, ConstantsDll.bSelectedChcekBox2Val);// To Save All the required Formats with Saving Logic
									if (iExportStatus == 500)
									{
										ConstantsDll.mailMessageObj = ConstantsDll.MBoxSRObj.ReadNextMessage();
										if (System.IO.File.Exists(MDFileName))
											System.IO.File.Delete(MDFileName);
										continue;
									}
									else if (iExportStatus == 102)
									{
										ConstantsDll.mailMessageObj = ConstantsDll.MBoxSRObj.ReadNextMessage();
										continue;
									}
									else
									{
										// On success, MDFileName is also removed, so status 102 is
										// the only outcome that leaves it.
										if (System.IO.File.Exists(MDFileName))
											System.IO.File.Delete(MDFileName);
									}

									// The per-file list keeps the running count, so the status row
									// shows progress while the export runs.
									ConstantsDll.iExportedMailCount = ConstantsDll.iExportedMailCount + 1;
									ConstantsDll.TotExportedCountList[ConstantsDll.iFileCount] = ConstantsDll.iExportedMailCount;

									if (ConstantsDll.StopFlag)
										break;
								}
								catch (Exception ex)
								{
									// An exception anywhere above is logged and falls through to
									// the retry loop, so the message loop still advances.
									string ms = string.Format(ConstantsDll.One, ex);
									LogDll.WriteErrorLog(" " + ms + " in VC.Th356");
								}

								bool xy1 = true;
								int xyz1 = 0;

								while (xy1 == true)
								{
									try
									{
										if (Constants.class1Obj.eight())
											throw new IOException("The next message could not be read");
										xy1 = false;
										break;
									}
									catch (Exception ex)
									{
										string ms = string.Format(ConstantsDll.One, ex);
										LogDll.WriteErrorLog(" " + ms + " in VC.Th359");

										if ((ConstantsDll.iTotalMailCount == 0) || (((ConstantsDll.iTotalMailCount - ConstantsDll.iExportedMailCount) > 0)))
										{
											if (xyz1 > 10)
											{
												xy1 = false;
												break;
											}
										}
										else
										{
											ConstantsDll.mailMessageObj = null;
											xy1 = false;
											break;
										}
									}
									xyz1 = xyz1 + 1;
								}

								// IntermediateProgressValue is recomputed after each message, with
								// the same zero guard as before the loop.
								if (ConstantsDll.iTotalMailCount != 0)
									ConstantsDll.IntermediateProgressValue = ConstantsDll.ProgressValue / ConstantsDll.iTotalMailCount;

								// Three main-thread updates are queued for each message that
								// reaches this point.
								BeginInvokeOnMainThread(() =>
								{
									HideFirstProgressBar();
								});

								BeginInvokeOnMainThread(() =>
								{
									UpdateIntermediateProgressBar();
								});

								BeginInvokeOnMainThread(() =>
								{
									UpdateExportStatus();
								});
							}

							// An exception here goes to the catch after the mailbox loop and ends
							// the whole run.
							ConstantsDll.MBoxSRObj.Dispose();
							ConstantsDll.fileStreamObj.Close();
							
							try
							{
								// Directory.Delete without recursion removes only an empty folder.
								// A non-empty one throws, and the error is ignored here.
								if (Directory.Exists(strTempEmlFilePath))
								{
									Directory.Delete(strTempEmlFilePath);
								}
							}
							catch
							{ }
						}
						else // Process For Folder (Considering as Folder)
						{
							// This branch repeats the file-branch setup. It differs in how the
							// attachment folder is set up and in how each message is exported.
							ConstantsDll.IntermediateProgress = 0;
							string filename1 = "";
							string filewithoutext = " ";

							try
							{
								//	In FilePath we have file with Extension
								FileInfo fInfo = new FileInfo(FilePathItem);
								filename1 = fInfo.Name; // Extract Filename Without Path
								string extension = fInfo.Extension;
								if (fInfo.Length <= 0)
								{
									SkipInputFile();
									continue;
								}
								filewithoutext = filename1.Remove(filename1.Length - extension.Length, extension.Length);
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th360");
								SkipInputFile();
								continue;
							}

							string absolutefilename = "";
							try
							{
								absolutefilename = inputListFinRoot[ConstantsDll.iFileCount];
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th361");
								SkipInputFile();
								continue;
							}

							destinationFilePath = ConstantsDll.strDestFilePath;
							
							string ExhaustFullDirPath = "";
							try
							{
								if (absolutefilename.Length > 0)
								{
									destinationFilePath = destinationFilePath + "/" + absolutefilename + "/" + filewithoutext;
									// ExhaustFullDirPath is built before the NineOne trim, so the
									// trim doesn't change it. It stays "" when the root entry is
									// empty.
									ExhaustFullDirPath = ConstantsDll.strDestFilePath + "/" + absolutefilename + "/" + filewithoutext + "/Attachments";
								}

								if (destinationFilePath.Substring(destinationFilePath.Length - 10).ToLower() == ConstantsDll.NineOne)
								{
									destinationFilePath = destinationFilePath.Remove(destinationFilePath.Length - 10);
								}

								// strIMAPCurPath is given this mailbox's destination before the
								// folder is created.
								strIMAPCurPath = destinationFilePath;
								Directory.CreateDirectory(destinationFilePath);
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th362");
								SkipInputFile();
								continue;
							}

							string strTempEmlFilePath = "";
							try
							{
								strTempEmlFilePath = destinationFilePath + ConstantsDll.FiveSeven;
								// Here the working folder is created up front. It is emptied
								// before each first-folder export below.
								Directory.CreateDirectory(strTempEmlFilePath);
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th362");
							}

							try
							{
								Directory.Exists(destinationFilePath);
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th363");
							}

							ConstantsDll.MBoxSRObj = null;
							ConstantsDll.fileStreamObj = null;
							ConstantsDll.mailMessageObj = null;
							ConstantsDll.mboxLoadOptions = new MboxLoadOptions();

							try
							{
								if (!Constants.class1Obj.seven(FilePathItem))
								{
									SkipInputFile();
									continue;
								}
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th364");
								SkipInputFile();
								continue;
							}

							try
							{
								ConstantsDll.TotMailCountList.Insert(ConstantsDll.iFileCount, ConstantsDll.iTotalMailCount);
								Constants.class1Obj.GetTotalMailsCount();
								ExportedStatusList.Insert(ConstantsDll.iFileCount, ConstantsDll.FiveFive);
								ConstantsDll.TotExportedCountList.Insert(ConstantsDll.iFileCount, 0);
								ConstantsDll.TotDupCountList.Insert(ConstantsDll.iFileCount, 0);

								iFileCountForDispaly = iFileCountForDispaly + 1;

								if (ConstantsDll.iTotalMailCount <= 0)
								{
									ConstantsDll.IntermediateProgressValue = 0;
								}
								else
								{
									ConstantsDll.IntermediateProgressValue = (ConstantsDll.ProgressValue / ConstantsDll.iTotalMailCount);
								}
							}
							catch (Exception ex)
							{
								string ms = string.Format(ConstantsDll.One, ex);
								LogDll.WriteErrorLog(" " + ms + " in VC.Th365");
								continue;
							}

							// The status is refreshed once before the first message is read.
							BeginInvokeOnMainThread(() =>
							{
								UpdateExportStatus();
							});

							bool abz = true;
							int abcd = 0;
							while (abz == true)
							{
								try
								{
									if (Constants.class1Obj.eight())
										throw new IOException("The next message could not be read");
									abz = false;
									break;
								}
								catch (Exception ex)
								{
									string ms = string.Format(ConstantsDll.One, ex);
									LogDll.WriteErrorLog(" " + ms + " in VC.Th366");

									if ((ConstantsDll.iTotalMailCount == 0) || (((ConstantsDll.iTotalMailCount - ConstantsDll.iExportedMailCount) > 0)))
									{
										if (abcd > 10)
										{
											abz = false;
											break;
										}
									}
									else
									{
										ConstantsDll.mailMessageObj = null;
										abz = false;
										break;
									}
								}
								abcd = abcd + 1;
							}

							int indexLoops = 0;
							ConstantsDll.iExportedMailCount = 0; //store the count of data separatelty for each mail in the add to .inputListFin	 
							dupCount = 0;
							iTotFailedEmailsCount = 0;

							// resultSet is reused and cleared for each message.
							// mapiMessageObjParam lives across messages because FourFour and
							// FourFourOne take it by ref.
							List<string> resultSet = new List<string>();
							MapiMessage mapiMessageObjParam = null;

							while (ConstantsDll.mailMessageObj != null)
							{
								try
								{
									// Unlike the file branch, an exception from FourFour or
									// FourFourOne is only logged. The message then goes on to be
									// exported.
									if (Constants.class1Obj.FourFour(ref mapiMessageObjParam, ref strMD5EMLS) == 3)
									{
										dupCount = dupCount + 1;
										ConstantsDll.TotDupCountList[ConstantsDll.iFileCount] = dupCount;
										ConstantsDll.mailMessageObj = ConstantsDll.MBoxSRObj.ReadNextMessage();
										if (ConstantsDll.StopFlag)
											break;
										continue;
									}
								}
								catch (Exception ex)
								{
									string ms = string.Format(ConstantsDll.One, ex);
									LogDll.WriteErrorLog(" " + ms + " in VC.Th0366001");
								}

								try
								{
									if (Constants.class1Obj.FourFourOne(ref mapiMessageObjParam, ConstantsDll.nsDate1, ConstantsDll.nsDate2) == 3)
									{
										ConstantsDll.mailMessageObj = ConstantsDll.MBoxSRObj.ReadNextMessage();
										if (ConstantsDll.StopFlag)
											break;
										continue;
									}
								}
								catch (Exception ex)
								{
									string ms = string.Format(ConstantsDll.One, ex);
									LogDll.WriteErrorLog(" " + ms + " in VC.Th036600101");
								}

								try
								{
									// The 25-message cap counts messages placed into at least one
									// folder.
									if (strProductType == ConstantsDll.Three)
										if (ConstantsDll.iExportedMailCount >= 25)
											break;

									if (ConstantsDll.StopFlag)
										break;

									resultSet.Clear();

									indexLoops = indexLoops + 1;
									MapiMessage mapiMessageObj = null;

									string MDFileName;

									string emlname = "";
									// ParseMailFolderPaths fills resultSet with the folders this
									// message belongs to. Only folders that were chosen, meaning
									// those listed in inputListFullDirPath, are kept.
									Constants.class1Obj.ParseMailFolderPaths(ConstantsDll.mailMessageObj, FilePathItem, ref resultSet);

									// This keeps each chosen folder as a path relative to the
									// mailbox. For example, with FilePathItem "/data/Mail.mbox",
									// the item "/data/Mail.mbox/Inbox/Work" becomes "Inbox/Work".
									List<string> resultSetFiltered = new List<string>();
									for (int i = 0; i < resultSet.Count; i++)
									{
										string item = resultSet[i];

										if (inputListFullDirPath.Contains(item))
										{
											resultSetFiltered.Add(item.Substring(FilePathItem.Length + 1));
										}
									}

									// A message with no chosen folder is neither exported nor
									// counted, but the read below still advances past it.
									if (resultSetFiltered.Count > 0)
									{
										string strTempBaseEmlName = string.Empty;

										for (int i = 0; i < resultSetFiltered.Count; i++)
										{
											string pathFirstPart = destinationFilePath + "/" + resultSetFiltered[i] + "";

											// The relative folder, including its nested parts, is
											// recreated under this mailbox's destination.
											if (!Directory.Exists(pathFirstPart)) // To make sure that Folder doesn't exist
											{
												Directory.CreateDirectory(pathFirstPart);
											}//if
											try
											{
												if (i == 0)
												{
													// The message is converted once, for the first
													// folder. That object serves every later folder of
													// the same message.
													mapiMessageObj = Aspose.Email.Mapi.MapiMessage.FromMailMessage(ConstantsDll.mailMessageObj, MapiConversionOptions.UnicodeFormat);
												}
												emlname = Constants.class1Obj.GetSavingName(mapiMessageObj, ConstantsDll.mailMessageObj, indexLoops, SelectedNamingCon);

												// MDFileName joins the folder, the saving name and
												// the EightTwo suffix.
												MDFileName = pathFirstPart + "/" + emlname + "" + ConstantsDll.EightTwo;
											}
											catch (Exception ex)
											{
												string ms = string.Format(ConstantsDll.One, ex);
												LogDll.WriteErrorLog(" " + ms + " in VC.Th367");
												LogDll.WriteErrorLog("Source File: " + FilePathItem + "  Message Index: " + ConstantsDll.iExportedMailCount);
												Constants.class1Obj.eight();
												continue;
											}

											// oneone may shorten MDFileName through its ref
											// argument when the full path is too long.
											Constants.class1Obj.oneone(ref MDFileName, destinationFilePath, emlname, ConstantsDll.strDestFilePath, filewithoutext, pathFirstPart, 4); // Call function to Check the FilePath max length

											try
											{
												// A false result from onefive calls eight and moves
												// on to the next folder of the same message.
												if (!Constants.class1Obj.onefive(MDFileName))
												{
													Constants.class1Obj.eight();
													continue;
												}
												string AttachmentPath = "";
												// MakeUniquePdfName fills AttachmentPath. A true
												// result skips this folder and removes any file at
												// MDFileName.
												if (Constants.class1Obj.MakeUniquePdfName(ref AttachmentPath, MDFileName, pathFirstPart, emlname))
												{
													Constants.class1Obj.eight();
													if (System.IO.File.Exists(MDFileName))
														System.IO.File.Delete(MDFileName);
													continue;
												}

												// Folders after the first don't export again; they
												// copy the file produced for the first folder.
												if (i != 0)
												{
													try
													{
														// If the first folder failed, strTempBaseEmlName is
														// still empty, so File.Copy throws and the error is
														// ignored. That folder then gets no file and no
														// count.
														File.Copy(strTempBaseEmlName, AttachmentPath);

														string key = resultSetFiltered[i];
														// The folder count rises only after the copy
														// succeeds.
														ConstantsDll.mFolder[InputEntryOf(FilePathItem)][key] += 1;
													}
													catch
													{ }//try
													if (System.IO.File.Exists(MDFileName))
														System.IO.File.Delete(MDFileName);
													continue;
												}//if

												// Files left in the working folder from an earlier
												// message are deleted before exporting. A delete
												// that fails is ignored.
												if (Directory.Exists(strTempEmlFilePath))
												{
													try
													{
														string[] files = Directory.GetFiles(strTempEmlFilePath, "*.*");
														foreach (var filesItem in files)
														{
															try
															{
																File.Delete(filesItem);
															}
															catch (Exception ex)
															{
																string ms = string.Format(ConstantsDll.One, ex);
															}
														}
													}
													catch (Exception ex)
													{
														string ms = string.Format(ConstantsDll.One, ex);
													}
												}

												// Here FourEight gets ExhaustFullDirPath and
												// AttachmentPath in the places where the file branch
												// passes the attachments folder and strError.
												int iExportStatus_SelectFiles = Constants.class1Obj.FourEight(MDFileName, mapiMessageObj, strTempPath, ConstantsDll.bSelectedChcekBox1Val, strListExt, ConstantsDll.bSelectedChcekBox3Val, ExhaustFullDirPath, AttachmentPath, ConstantsDll.bSelectedChcekBox4Val, strProductType, ConstantsDll.bSelectedChcekBox2Val);
												// A failed status skips only this folder; the
												// message stays loaded for the next folder, and the
												// read after the folder loop moves on.
												if (iExportStatus_SelectFiles == 500)
												{
													if (System.IO.File.Exists(MDFileName))
														System.IO.File.Delete(MDFileName);

													continue;
												}

												if (iExportStatus_SelectFiles == 102)
												{
													continue;
												}
												else
												{
													var keyIn = resultSetFiltered[i];
													// A successful export adds one to the count for this
													// folder, under the entry InputEntryOf finds for the
													// mailbox.
													ConstantsDll.mFolder[InputEntryOf(FilePathItem)][keyIn] += 1;
												}

												if (System.IO.File.Exists(MDFileName))
													System.IO.File.Delete(MDFileName);

												if (i == 0)
												{
													// Only a successful first folder sets the source
													// that later folders copy.
													strTempBaseEmlName = AttachmentPath;
												}//if
											}
											catch (Exception ex)
											{
												string ms = string.Format(ConstantsDll.One, ex);
												LogDll.WriteErrorLog(" " + ms + " in VC.Th383");
											}
										}//for
									}//if

									// The message counts once if it had any chosen folder,
									// whatever the result in each folder.
									if (resultSetFiltered.Count > 0)
									{
										ConstantsDll.iExportedMailCount = ConstantsDll.iExportedMailCount + 1;
										ConstantsDll.TotExportedCountList[ConstantsDll.iFileCount] = ConstantsDll.iExportedMailCount;
									}

									BeginInvokeOnMainThread(() =>
									{
										UpdateExportStatus();
									});

									if (ConstantsDll.StopFlag)
										break;

								}
								catch (Exception ex)
								{
									string ms = string.Format(ConstantsDll.One, ex);
									LogDll.WriteErrorLog(" " + ms + " in VC.Th384");
								}

								bool xyz = true;
								int iCountCheck = 0;

								// This is the same bounded retry as in the file branch: up to
								// twelve failing calls while messages remain.
								while (xyz == true)
								{
									try
									{
										if (Constants.class1Obj.eight())
											throw new IOException("The next message could not be read");
										xyz = false;
										break;
									}
									catch (Exception ex)
									{
										string ms = string.Format(ConstantsDll.One, ex);
										LogDll.WriteErrorLog(" " + ms + " in VC.Th385");

										if ((ConstantsDll.iTotalMailCount == 0) || (((ConstantsDll.iTotalMailCount - ConstantsDll.iExportedMailCount) > 0)))
										{
											if (iCountCheck > 10)
											{
												xyz = false;
												break;
											}
										}
										else
										{
											ConstantsDll.mailMessageObj = null;
											xyz = false;
											break;
										}
									}
									iCountCheck = iCountCheck + 1;
								}

								if (ConstantsDll.iTotalMailCount != 0)
									ConstantsDll.IntermediateProgressValue = ConstantsDll.ProgressValue / ConstantsDll.iTotalMailCount;

								BeginInvokeOnMainThread(() =>
								{
									HideFirstProgressBar();
								});

								BeginInvokeOnMainThread(() =>
								{
									UpdateIntermediateProgressBar();
								});

								BeginInvokeOnMainThread(() =>
								{
									UpdateExportStatus();
								});
							}

							// The same close and empty-folder cleanup as in the file branch ends
							// this mailbox.
							ConstantsDll.MBoxSRObj.Dispose();
							ConstantsDll.fileStreamObj.Close();

							try
							{
								if (Directory.Exists(strTempEmlFilePath))
								{
									Directory.Delete(strTempEmlFilePath);
								}
							}
							catch
							{ }
						}

						// A run stopped by StopFlag marks the current mailbox with FiveOne;
						// otherwise it gets FiveTwo. This overwrites the row inserted earlier at
						// this index.
						if (ConstantsDll.StopFlag)
						{
							ExportedStatusList[ConstantsDll.iFileCount] = ConstantsDll.FiveOne;
						}
						else
						{
							ExportedStatusList[ConstantsDll.iFileCount] = ConstantsDll.FiveTwo;
						}

						BeginInvokeOnMainThread(() =>
						{
							UpdateExportStatus();
						});

						BeginInvokeOnMainThread(() =>
						{
							UpdateProgressBar();
						});
						// Mailboxes skipped through SkipInputFile never reach this line, because
						// SkipInputFile has already stepped iFileCount.
						ConstantsDll.iFileCount += 1;
					}

					// strTempPath, as FourZero left it, is deleted with everything under it once
					// all mailboxes are done.
					if (Directory.Exists(strTempPath))
					{
						Directory.Delete(strTempPath, true);
					}

					BeginInvokeOnMainThread(() =>
						{
							HideFirstProgressBar();
						});

					BeginInvokeOnMainThread(() =>
					{
						UpdateExportStatusOnComplete();
					});

					BeginInvokeOnMainThread(() =>
					{
						OnExportComplete();
					});

					StopWorkTimer();

					dt = DateTime.Now;
					ConstantsDll.endTime = dt.ToString("dd MMM yyyy HH:mm:ss");
				}
				catch (Exception ex)
				{
					// On this path, the error variant OnExportCompleteInCaseOfError replaces the
					// normal completion status.
					string ms = string.Format(ConstantsDll.One, ex);
					LogDll.WriteErrorLog(" " + ms + " in VC.Th386");

					// The run ended on an error: the window leaves its busy state all the same.
					BeginInvokeOnMainThread(() =>
					{
						HideFirstProgressBar();
					});

					BeginInvokeOnMainThread(() =>
					{
						OnExportCompleteInCaseOfError();
					});

					StopWorkTimer();

					ConstantsDll.endTime = DateTime.Now.ToString("dd MMM yyyy HH:mm:ss");
				}
			}
			catch (Exception ex)
			{
				// Errors from setup outside the export loop still end with the normal completion
				// steps, not the error variant.
				BeginInvokeOnMainThread(() =>
						{
							HideFirstProgressBar();
						});

				BeginInvokeOnMainThread(() =>
				{
					UpdateExportStatusOnComplete();
				});

				BeginInvokeOnMainThread(() =>
				{
					OnExportComplete();
				});

				StopWorkTimer();

				ConstantsDll.endTime = DateTime.Now.ToString("dd MMM yyyy HH:mm:ss");

				string ms = string.Format(ConstantsDll.One, ex);
				LogDll.WriteErrorLog(" " + ms + " in VC.Th579");
			}

			// The log goes to PRODUCTROOTDIR/PRODUCTNAMEDIR/SavingLog.txt on the user's desktop.
			string logmsgpath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			logmsgpath = logmsgpath + "/" + ConstantsDll.PRODUCTROOTDIR + "/" + ConstantsDll.PRODUCTNAMEDIR + "/SavingLog.txt";

			// Save runs after a normal finish and after either catch, but not after the early
			// return.
			Constants.class1Obj.Save(logmsgpath);
		}

		/// <summary>
		/// A mailbox that is empty or can't be read still gets its row, with zero counts and the
		/// empty-file status, and iFileCount steps past it, so the rows and folders of the later
		/// mailboxes stay on their own index.
		/// </summary>
		void SkipInputFile()
		{
			// Insert at iFileCount keeps these rows at the same positions as the rows for
			// processed mailboxes.
			ConstantsDll.TotMailCountList.Insert(ConstantsDll.iFileCount, 0);
			ConstantsDll.TotExportedCountList.Insert(ConstantsDll.iFileCount, 0);
			ConstantsDll.TotDupCountList.Insert(ConstantsDll.iFileCount, 0);
			ExportedStatusList.Insert(ConstantsDll.iFileCount, ConstantsDll.FiveEight);
			ConstantsDll.iFileCount = ConstantsDll.iFileCount + 1;
			iFileCountForDispaly = iFileCountForDispaly + 1;
		}

		/// <summary>
		/// mFolder is filled per page-1 entry: this is the entry a selected mailbox came from,
		/// the file itself or the added folder (kept with the folder marker) that holds it.
		/// </summary>
		int InputEntryOf(string mailbox)
		{
			// FindIndex returns the first matching entry, or -1. For example, an added folder
			// "/data/Archive" with the marker matches "/data/Archive/Inbox.mbox". The added "/"
			// keeps "/data/ArchiveOld/x.mbox" from matching.
			return inputList.FindIndex(entry => entry == mailbox || (entry.EndsWith(ConstantsDll.EightThree)
				&& mailbox.StartsWith(entry.Substring(0, entry.Length - ConstantsDll.EightThree.Length) + "/")));
		}
	}
}
