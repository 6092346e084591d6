/*
 * Scans inputList to build the node tree shown in Tab2Table. Each entry is either a directory,
 * marked by the ConstantsDll.EightThree suffix and walked recursively for matching files, or a
 * single file. Every kept file gets a node, is recorded in inputOSTFilesList and is read one
 * message at a time with Aspose.Email's MboxrdStorageReader. Folder paths found in the
 * ConstantsDll.EightSix header are split on commas and turned into folder nodes under that file by
 * createTreeForSubDir, with FindNode and searchFolder locating existing levels so only missing
 * ones are added. The scan shares nodeTree, inputOSTFilesList and ConstantsDll.mFolder with the
 * rest of the class, polls Tab2StopFlag and queues RefreshTab2 and status updates on the main
 * thread as it goes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Foundation;
using AppKit;
using Aspose.Email.Storage.Mbox;
using System.Text;
using Aspose.Email.Mime;
using Aspose.Email;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		/// <summary>
		/// Rebuilds the Tab2 tree from inputList. Returns 0 when at least one file was listed, 2
		/// when none was (also after a stop before any file), and 1 when a null check after node
		/// creation trips or an exception reaches the outer catch. Exceptions for a single file or
		/// message are logged and the scan continues, so a partly built tree can still return 0.
		/// </summary>
		public int FillDataforTab2()
		{
			// nodeKey is a running key for new nodes starting at 102, tempnodeKey (101) is the
			// parent key for nodes placed directly under nodeTree, and parentKey follows the key
			// of the last directory node created so each new level points at the one above it.
			long nodeKey;
			long tempnodeKey;
			long parentKey;
			long rootNodeKey;
			int hitCount;
			int i;
			int rootLevel = 0;
			string rootDir;
			string SearchPattern;
			Node tempNode;

			try
			{
				// Everything the scan fills is cleared first, so a rerun starts from an empty tree
				// and empty file lists.
				nodeTree.NodeList.Clear();
				nodeTree.State = (int)Node.MyImages.P_CHECK_DISABLED;
				inputOSTFilesList.Clear();
				inputListFullDirPath.Clear();
				inputListFinRoot.Clear();
				inputListFinFlag.Clear();
				inputListFinFlagInt.Clear();

				nodeKey = 102;
				tempnodeKey = 101;
				parentKey = 0;
				i = -1;

				//step2 : Adding folder list
				ConstantsDll.mFolder.Clear();
				foreach (var item in inputList)
				{
					i++;
					// The dictionary is added before the stop check, so mFolder[i] belongs to the
					// item at position i of inputList for every item reached.
					ConstantsDll.mFolder.Add(new Dictionary<string, int>());
					if ((Tab2StopFlag == 1))
						break;
					// Items ending with the ConstantsDll.EightThree marker are scanned as
					// directories; any other item is treated as one mailbox file in the else
					// branch.
					if ((item.EndsWith(ConstantsDll.EightThree, StringComparison.Ordinal)))
					{
						hitCount = item.Length;
						// The marker is cut off the end to get the directory path.
						rootDir = item.Remove(hitCount - ConstantsDll.EightThree.Length);
						SearchPattern = "*.*";
						// The enumeration is recursive over all subdirectories and sits outside
						// the per-file try, so an error from walking the directory reaches the
						// outer catch and ends the whole scan with 1.
						var files = Directory.EnumerateFiles(rootDir, SearchPattern, SearchOption.AllDirectories);
						// The directory's root node is named with the full path and hangs directly
						// under nodeTree with tempnodeKey as its parent key.
						Node treeObj = new Node(rootDir, rootDir, " ", nodeKey, tempnodeKey, (int)Node.NodeType.rootNode,false, "",1,"");
						if (treeObj == null)
						{
							var alert1 = new NSAlert
							{
								AlertStyle = NSAlertStyle.Critical,
								Icon = NSImage.ImageNamed(NSImageName.Caution),
								MessageText = "Error",
								InformativeText = "Memory allocation error during dir Tree creation."
							};
							alert1.RunModal();
							LogDll.WriteErrorLog("FileInfo: " + rootDir + " Memory allocation error in VC.FDFT2.001");
							rootLevel = 1;
							return rootLevel;
						}
						treeObj.Parent = nodeTree;
						treeObj.State = (int)Node.MyImages.P_CHECK_DISABLED;
						nodeTree.NodeList.Add(treeObj);
						parentKey = nodeKey;
						nodeKey++;

						// rootNodeKey and tempNode keep this directory's root, so every file
						// inside it starts its path lookup and key chain from here.
						rootNodeKey = parentKey;
						tempNode = treeObj;

						foreach (string fileObj in files)
						{
							try
							{
								Tab2StatusUpdateStr = fileObj;
								BeginInvokeOnMainThread(delegate
								{
									//Update Status Update
									Tab2ScanInProgressStatusUpdate();
								});
								// The stop flag is checked per input item, per file and per
								// message, so a stop takes effect at the next of these checks.
								if ((Tab2StopFlag == 1))
									break;

								var fi1 = new FileInfo(fileObj);

								// A file is kept only if its name contains ConstantsDll.EightFour,
								// compared case-insensitively, or equals ConstantsDll.EightFive
								// exactly; other files and empty files are skipped.
								int hitIndex = fi1.Name.LastIndexOf(ConstantsDll.EightFour, StringComparison.CurrentCultureIgnoreCase);
								int hitIndex1 = -1;
								if (fi1.Name == ConstantsDll.EightFive)
								{
									hitIndex1 = 0;
								}

								//in case of normal dir files
								if ((hitIndex == -1) && (hitIndex1 == -1))
								{
									continue;
									//Next file in same dir in for each loop
								}

								if (fi1.Length <= 0)
								{
									continue;
									//Next file in same dir in for each loop
								}

								// subDirFlag is never set to true in this method, so every branch
								// that tests it takes its false side here, and OldrootDirPath
								// stays empty.
								bool subDirFlag = false;
								bFlagG = false;
								string LastDirName = fileObj;
								string OldrootDirPath = "";

								LastDirName.Substring(LastDirName.Length - 10);

								Node rootnode = tempNode;
								int defFlag = 0;
								// FindNode walks down from the directory root along the file's
								// path relative to rootDir, searching every segment except the
								// last, and on success leaves rootnode at the deepest existing
								// node with defFlag holding how many segments matched. For
								// /data/Mail/Work/f under rootDir /data/Mail the segments are Work
								// and f, so only Work is searched.
								int nodefound = FindNode(ref rootnode, rootDir, LastDirName, ref defFlag);
								// tempNode1 is the parent the file node will get: the deepest
								// match, otherwise the directory root; the branches below may move
								// it deeper.
								Node tempNode1 = (nodefound == 1) ? rootnode : tempNode;
								string[] subdirArr = Constants.class1Obj.getSubDirInfo(rootDir, LastDirName);
								if (subdirArr == null)
								{
									LogDll.WriteErrorLog("VC.FDFT2.002");
								}
								if (nodefound == 1)
								{
									// Missing levels are added below the deepest match, from index
									// defFlag up to but not including the last entry of subdirArr;
									// each new node takes the next nodeKey and becomes the parent
									// of the next, so the chain nests one level per entry.
									parentKey = rootNodeKey;
									treeObj = rootnode;   //File Parent
									for (int j = defFlag; j < subdirArr.Length - 1; j++)
									{

										tempNode1 = new Node(subdirArr[j], subdirArr[j], " ", nodeKey, parentKey, (int)Node.NodeType.rootNode, subDirFlag, "", 1,OldrootDirPath);
										if (tempNode1 == null)
										{
											var alert1 = new NSAlert
											{
												AlertStyle = NSAlertStyle.Critical,
												Icon = NSImage.ImageNamed(NSImageName.Caution),
												MessageText = "Memory allocation error during dir2 Tree creation."
											};
											alert1.RunModal();
											LogDll.WriteErrorLog("FileInfo1: " + rootDir + "FileInfo2: " + LastDirName + " Memory allocation error in VC.FDFT2.003");
											rootLevel = 1;
											return rootLevel;
										}
										tempNode1.State = (int)Node.MyImages.P_CHECK_DISABLED;
										tempNode1.Parent = treeObj;
										treeObj.NodeList.Add(tempNode1);
										parentKey = nodeKey;  //File Parent
										nodeKey++;

										treeObj = tempNode1;
									}

								}
								else if (subdirArr != null)
								{
									// With no match, the chain is built from the directory root,
									// one node per entry, until the entry equal to the file's name
									// ends the loop without a node for it.
									parentKey = rootNodeKey;
									treeObj = tempNode;   //File Parent
									foreach (string subdirObj in subdirArr)
									{
										if (subDirFlag)
										{
											if (subdirObj == OldrootDirPath)
											{
												break;
											}
										}
										else if (subdirObj == fi1.Name)
										{
											break;
										}
										tempNode1 = new Node(subdirObj, subdirObj, " ", nodeKey, parentKey, (int)Node.NodeType.rootNode, subDirFlag, "",1,OldrootDirPath);
										if (tempNode1 == null)
										{
											var alert1 = new NSAlert
											{
												AlertStyle = NSAlertStyle.Critical,
												Icon = NSImage.ImageNamed(NSImageName.Caution),
												MessageText = "Memory allocation error during dir3 Tree creation."
											};
											alert1.RunModal();
											LogDll.WriteErrorLog("FileInfo1: " + rootDir + "FileInfo2: " + fileObj + " Memory allocation error in VC.FDFT2.004");
											rootLevel = 1;
											return rootLevel;
										}
										tempNode1.State = (int)Node.MyImages.P_CHECK_DISABLED;
										tempNode1.Parent = treeObj;
										treeObj.NodeList.Add(tempNode1);
										parentKey = nodeKey;  //File Parent
										nodeKey++;

										treeObj = tempNode1;
									}

								}
								// FName becomes the last component of rootDir, ignoring a trailing
								// slash, and FName1 the file's directory path cut to start at the
								// last occurrence of FName. For rootDir /data/Mail/ and file
								// /data/Mail/Work/f, rootDir2 is /data/Mail, FName is Mail, the
								// directory part is /data/Mail/Work and FName1 is Mail/Work.
								string FName = "";
								string FName1 = "";
								int temp;

								if (subDirFlag)
								{
									temp = LastDirName.Length;
								}
								else
								{
									temp = fileObj.Length;
								}
								string rootDir2 = rootDir;

								temp = rootDir2.LastIndexOf("/", StringComparison.Ordinal);
								//Last check
								if (temp == (rootDir2.Length - 1))
								{
									rootDir2 = rootDir.Remove(rootDir.Length - 1);
									temp = rootDir2.LastIndexOf("/", StringComparison.Ordinal);
								}
								if ((temp != -1))
								{
									FName = rootDir2.Substring(temp + 1);
								}

								if (subDirFlag)
								{
									temp = LastDirName.LastIndexOf("/", StringComparison.Ordinal);
								}
								else
								{
									temp = fileObj.LastIndexOf("/", StringComparison.Ordinal);
								}
								if ((temp != -1))
								{
									if (subDirFlag)
									{
										FName1 = LastDirName.Substring(0, temp);
									}
									else
									{
										FName1 = fileObj.Substring(0, temp);
									}


									//Folder Name
									temp = FName1.LastIndexOf(FName, StringComparison.Ordinal);
									FName1 = FName1.Substring(temp);
								}

								{
									var fi = new System.IO.FileInfo(fileObj);
									string t1 = fi.Name;

									if(subDirFlag == true) {
										t1 = OldrootDirPath;
									}
									Node childNode = null;
									// The file node shows the file name, carries the full path and
									// FName1 as its display path, and is attached under tempNode1
									// from the branches above.
									childNode = new Node(t1, fileObj, FName1 , nodeKey, parentKey, (int)Node.NodeType.ChildNode, subDirFlag, "",1,OldrootDirPath);
									if(childNode == null)
									{
										var alert1 = new NSAlert
										{
											AlertStyle = NSAlertStyle.Critical,
											Icon = NSImage.ImageNamed(NSImageName.Caution),
											MessageText = "Memory allocation error during dir4 Tree creation."
										};
										alert1.RunModal();
										LogDll.WriteErrorLog(" Memory allocation error in VC.FDFT2.005");
										rootLevel = 1;
										return rootLevel;
									}
									childNode.State = (int)Node.MyImages.P_CHECK_DISABLED;
									childNode.Parent = tempNode1;
									tempNode1.NodeList.Add(childNode);
									inputOSTFilesList.Add(fileObj);

									// The refresh is queued before any message is read, so the
									// file node appears even if reading later fails.
									BeginInvokeOnMainThread(delegate
									{
										//Update Status Update
										RefreshTab2();
									});
									using FileStream fs = new FileStream(fileObj, FileMode.Open, FileAccess.Read);
									// The file is opened read-only and read as mboxrd one message
									// at a time; the stream and reader are disposed when this
									// block ends, also when an exception leaves it. A new
									// MboxLoadOptions is stored in the shared ConstantsDll field
									// for each file.
									ConstantsDll.mboxLoadOptions = new MboxLoadOptions();
									using Aspose.Email.Storage.Mbox.MboxrdStorageReader reader = new MboxrdStorageReader(fs, ConstantsDll.mboxLoadOptions);

									Aspose.Email.MailMessage eachMsg = reader.ReadNextMessage();
									int msgIndex = 0;
									while (eachMsg != null)
									{
										if ((Tab2StopFlag == 1))
											break;
										try
										{
											// Only the presence of a header whose key equals
											// ConstantsDll.EightSix is tested, by exact
											// case-sensitive comparison; an exception for one
											// header is logged and the next index is tried.
											bool CheckXFOLDER = false;
											HeaderCollection headers = eachMsg.Headers;
											for (var Index = 0 ; Index < headers.Count ; Index++)
											{
												try
												{
													if(headers.GetKey(Index) == ConstantsDll.EightSix)
													{
														CheckXFOLDER = true;
														break;
													}
												}
												catch(Exception ex)
												{
													string errorMessage = string.Format(ConstantsDll.One,ex);
													LogDll.WriteErrorLog(" " + errorMessage + " in VC.FDFT2.006");
												}
											}
											if (CheckXFOLDER)
											{
												{
													// Every value of that header is handled: four marker
													// substrings are removed, the text is trimmed and
													// passed to CheckEncodedFolder, which can rewrite it
													// in place, and the result is split on commas.
													string[] testarr = headers.GetValues(ConstantsDll.EightSix);
													for (var testCnt = 0 ; testCnt < testarr.Length ; testCnt++)
													{
														try
														{
															string FolderList = testarr[testCnt];
															FolderList = FolderList.Replace(ConstantsDll.EightSeven, "");
															FolderList = FolderList.Replace(ConstantsDll.EightEight, "");
															FolderList = FolderList.Replace(ConstantsDll.EightNine, "");
															FolderList = FolderList.Replace(ConstantsDll.NineZero, "");
															FolderList = FolderList.Trim();
															Constants.class1Obj.CheckEncodedFolder(ref FolderList);
															while (true)
															{
																// Each piece before a comma is handled in this loop
																// and cut off; the text after the last comma stays
																// in FolderList and is handled after the loop. For
																// A,B/C,D the loop takes A and B/C and leaves D; a
																// value with no comma goes straight to that final
																// step, even when it is empty.
																int found = FolderList.IndexOf(',', 0);
																if (found == -1)
																{
																	break;
																}
																string foundString = FolderList.Substring(0, found);
																// Only pieces taken inside this loop go through the
																// Encoding.Default to UTF-8 round trip; the final
																// piece is used as CheckEncodedFolder left it.
																byte[] encodedBytes = Encoding.Default.GetBytes(foundString);
																foundString = Encoding.UTF8.GetString(encodedBytes);
																FolderList = FolderList.Remove(0, found + 1);
																// mFolder[i] deduplicates folder paths across all
																// messages of each file of one input item, keyed
																// with the file's path, so each path builds nodes
																// once a file. The plain path is kept for the
																// export's per-folder counts.
																if (ConstantsDll.mFolder[i].ContainsKey(fileObj + "/" + foundString) == false)
																{
																	ConstantsDll.mFolder[i].Add(fileObj + "/" + foundString, 0);
																	ConstantsDll.mFolder[i].TryAdd(foundString, 0);
																	string FName2 = "";
																	// A piece with a slash is a nested folder, so
																	// createTreeForSubDir gets its last segment and the
																	// dirNode type and builds the chain under the file
																	// node. A single-level piece is passed with the
																	// rootNode type, and only when that call returns 2
																	// is a P_Node added here directly under the file
																	// node, with fileObj/piece as its path.
																	temp = foundString.LastIndexOf("/");
																	if (temp != -1)
																	{
																		FName2 = foundString.Substring(temp + 1);
																		string OldrootDirPath1 = fileObj + "/" + foundString;
																		createTreeForSubDir(fileObj, OldrootDirPath1, childNode, FName2, fi.Name, FName1, (int)Node.NodeType.dirNode);

																	}
																	else
																	{
																		string OldrootDirPath1 = fileObj + "/" + foundString;

																		if (createTreeForSubDir(fileObj, OldrootDirPath1, childNode, foundString, fi.Name, FName1, (int)Node.NodeType.rootNode) == 2)
																		{
																			string OldrootDirPath2 = fileObj + "/" + foundString;

																			Node subfolderTemp = new Node(foundString, fileObj, FName1, nodeKey, parentKey, (int)Node.NodeType.P_Node, subDirFlag, OldrootDirPath2, 1,"");
																			if(childNode == null)
																			{
																				var alert1 = new NSAlert
																				{
																					AlertStyle = NSAlertStyle.Critical,
																					Icon = NSImage.ImageNamed(NSImageName.Caution),
																					MessageText = "Memory allocation error during dir4 Tree creation."
																				};
																				alert1.RunModal();
																				LogDll.WriteErrorLog(" Memory allocation error in VC.FDFT2.007");
																				rootLevel = 1;
																				return rootLevel;
																			}
																			// The file path is added again for each such folder
																			// node, so inputOSTFilesList can hold repeats and
																			// its count is not a count of files.
																			inputOSTFilesList.Add(fileObj);
																			subfolderTemp.State = (int)Node.MyImages.P_CHECK_DISABLED;
																			subfolderTemp.Parent = childNode;
																			childNode.NodeList.Add(subfolderTemp);
																		}
																	}

																}

															}

															// The remainder gets the same deduplication and node
															// creation as each comma piece, with the same two
															// mFolder[i] keys.
															if (ConstantsDll.mFolder[i].ContainsKey(fileObj + "/" + FolderList) == false)
															{
																ConstantsDll.mFolder[i].Add(fileObj + "/" + FolderList, 0);
																ConstantsDll.mFolder[i].TryAdd(FolderList, 0);
																string FName2 = "";
																temp = FolderList.LastIndexOf("/");
																if (temp != -1)
																{
																	FName2 = FolderList.Substring(temp + 1);
																	string OldrootDirPath1 = fileObj + "/" + FolderList;
																	createTreeForSubDir(fileObj, OldrootDirPath1, childNode, FName2, fi.Name, FName1, (int)Node.NodeType.dirNode);
																}
																else
																{
																	string OldrootDirPath1 = fileObj + "/" + FolderList;

																	if (createTreeForSubDir(fileObj, OldrootDirPath1, childNode, FolderList, fi.Name, FName1, (int)Node.NodeType.rootNode) == 2)
																	{
																		string OldrootDirPath2 = fileObj + "/" + FolderList;
																		Node subfolderTemp = new Node(FolderList, fileObj, FName1, nodeKey, parentKey, (int)Node.NodeType.P_Node, subDirFlag, OldrootDirPath2, 1,"");
																		if(childNode == null)
																		{
																			var alert1 = new NSAlert
																			{
																				AlertStyle = NSAlertStyle.Critical,
																				Icon = NSImage.ImageNamed(NSImageName.Caution),
																				MessageText = "Memory allocation error during dir4 Tree creation."
																			};
																			alert1.RunModal();
																			LogDll.WriteErrorLog(" Memory allocation error in VC.FDFT2.008");
																			rootLevel = 1;
																			return rootLevel;
																		}
																		inputOSTFilesList.Add(fileObj);
																		subfolderTemp.State = (int)Node.MyImages.P_CHECK_DISABLED;
																		subfolderTemp.Parent = childNode;
																		childNode.NodeList.Add(subfolderTemp);
																	}
																}

															}

														}
														catch (Exception e)
														{
															string errorMessage = string.Format(ConstantsDll.One, e);
															LogDll.WriteErrorLog(" " + errorMessage + " in VC.FDFT2.009");
														}
													}
												}
											}
											else
											{
												// A message without the folder header clears GFlag
												// on the file node. If it is the first message,
												// reading stops, so a file whose first message lacks
												// the header gets no folder nodes even if later
												// messages carry one; later messages without it are
												// passed over.
												childNode.GFlag = 0;
												if (msgIndex == 0)
												{
													break;
												}
											}
											// The table is refreshed after every message that gets
											// this far, so folder nodes appear while the file is
											// still being read.
											BeginInvokeOnMainThread(delegate
											{
												//Update Status Update
												RefreshTab2();
											});
											msgIndex++;
											try
											{
												// If reading a message throws, one more read is
												// tried. If that also throws, the outer catch logs
												// it and the scan of this file ends.
												eachMsg = reader.ReadNextMessage();
											}
											catch (Exception e)
											{
												string errorMessage = string.Format(ConstantsDll.One, e);
												LogDll.WriteErrorLog(" " + errorMessage + " in VC.FDFT2.010");
												eachMsg = null;
												eachMsg = reader.ReadNextMessage();
											}
										}
										catch (Exception e3)
										{
											string errorMessage = string.Format(ConstantsDll.One, e3);
											LogDll.WriteErrorLog(" " + errorMessage + " in VC.FDFT2.011");
										}
									}
								}
	
							}
							catch (Exception e11)
							{
								// An exception for one file, such as failing to open or parse it,
								// is logged here and the scan moves to the next file; nodes
								// already added for that file stay in the tree.
								string errorMessage = string.Format(ConstantsDll.One, e11);
								LogDll.WriteErrorLog(" " + errorMessage + " in VC.FDFT2.012");
							}

						}

					}

					else
					{
						Tab2StatusUpdateStr = item;
						BeginInvokeOnMainThread(delegate
						{
							//Update Status Update
							Tab2ScanInProgressStatusUpdate();
						});

						var fi1 = new FileInfo(item);
						// A single-file item is listed only if its name contains
						// ConstantsDll.EightFive, compared case-insensitively, and it is not
						// empty; the directory scan instead requires an exact name match for that
						// constant.
						if (fi1.Name.LastIndexOf(ConstantsDll.EightFive, StringComparison.CurrentCultureIgnoreCase) != -1)
						{

							if((fi1.Length) > 0)


							{

								// rootDir2 becomes the name of the file's parent directory and
								// serves as the node's display path: for /data/Mail/f the part
								// before the last slash is /data/Mail and its last component is
								// Mail. Without any slash in the path it stays empty.
								int temp = item.LastIndexOf("/", StringComparison.Ordinal);
								int length = item.Length;
								string rootDir2 = "";

								if (temp != -1)
								{
									rootDir2 = item.Substring(0, temp);
									temp = rootDir2.LastIndexOf("/", StringComparison.Ordinal);
									length = rootDir2.Length;
									if (temp != -1)
									{
										rootDir2 = rootDir2.Substring(temp + 1);
									}
								}


								// The file node goes straight under nodeTree with tempnodeKey as
								// its parent key; no directory nodes are built above a single-file
								// item.
								Node tempNode1 = new Node(item, item, rootDir2, nodeKey, tempnodeKey, (int)Node.NodeType.ChildNode, false, "",1,"");
								if(tempNode1 == null)
								{
									var alert1 = new NSAlert
									{
										AlertStyle = NSAlertStyle.Critical,
										Icon = NSImage.ImageNamed(NSImageName.Caution),
										MessageText = "Memory allocation error during files Tree creation."
									};
									alert1.RunModal();
									LogDll.WriteErrorLog(" Memory allocation error in VC.FDFT2.013");
									rootLevel = 1;
									return rootLevel;
								}
								tempNode1.State = (int)Node.MyImages.P_CHECK_DISABLED;
								tempNode1.Parent = nodeTree;
								nodeTree.NodeList.Add(tempNode1);
								inputOSTFilesList.Add(item);

								BeginInvokeOnMainThread(delegate
								{
									//Update Status Update
									RefreshTab2();
								});
								using FileStream fs = new FileStream(item, FileMode.Open, FileAccess.Read);
								ConstantsDll.mboxLoadOptions = new MboxLoadOptions();

								using Aspose.Email.Storage.Mbox.MboxrdStorageReader reader = new MboxrdStorageReader(fs, ConstantsDll.mboxLoadOptions);
								Aspose.Email.MailMessage eachMsg = reader.ReadNextMessage();
								int msgIndex = 0;
								// FolderFlag records whether any message in this file had the
								// folder header; GFlag is cleared once after the loop, only when
								// none did, whereas the directory branch clears it for each
								// message lacking the header.
								int FolderFlag = 0;
								while (eachMsg != null)
								{
									if ((Tab2StopFlag == 1))
										break;
									try
									{
										bool CheckXFOLDER = false;
										HeaderCollection headers = eachMsg.Headers;
										for (var Index = 0 ; Index < headers.Count ; Index++)
										{
											try
											{
												if(headers.GetKey(Index) == ConstantsDll.EightSix)
												{
													CheckXFOLDER = true;
													break;
												}
											}
											catch(Exception ex)
											{
												string errorMessage = string.Format(ConstantsDll.One,ex);
												LogDll.WriteErrorLog(" " + errorMessage + " in VC.FDFT2.006");
											}
										}
										if (CheckXFOLDER)
										{
											FolderFlag = 1; // There is a Folder information
											{
												string[] testarr = headers.GetValues(ConstantsDll.EightSix);
												for (var testCnt = 0 ; testCnt < testarr.Length ; testCnt++)
												{
													try
													{
														string FolderList = testarr[testCnt];
														FolderList = FolderList.Replace(ConstantsDll.EightSeven, "");
														FolderList = FolderList.Replace(ConstantsDll.EightEight, "");
														FolderList = FolderList.Replace(ConstantsDll.EightNine, "");
														FolderList = FolderList.Replace(ConstantsDll.NineZero, "");
														FolderList = FolderList.Trim();
														Constants.class1Obj.CheckEncodedFolder(ref FolderList);

														while (true)
														{
															int found = FolderList.IndexOf(',', 0);
															if (found == -1)
															{
																break;
															}
															string foundString = FolderList.Substring(0, found);
															FolderList = FolderList.Remove(0, found + 1);
															// Here mFolder[i] is keyed by the plain folder path
															// alone, without the file path prefix, and pieces
															// are not re-encoded before use.
															if (ConstantsDll.mFolder[i].ContainsKey(foundString) == false)
															{
																ConstantsDll.mFolder[i].Add(foundString, 0);
																string FName2 = "";
																temp = foundString.LastIndexOf("/");
																if (temp != -1)
																{
																	FName2 = foundString.Substring(temp + 1);
																	string OldrootDirPath1 = item + "/" + foundString;
																	createTreeForSubDir(item, OldrootDirPath1, tempNode1, FName2, fi1.Name, rootDir2, (int)Node.NodeType.dirNode);

																}
																else
																{
																	string OldrootDirPath1 = item + "/" + foundString;

																	if (createTreeForSubDir(item, OldrootDirPath1, tempNode1, foundString, fi1.Name, rootDir2, (int)Node.NodeType.rootNode) == 2)
																	{
																		string OldrootDirPath2 = item + "/" + foundString;
																		Node subfolderTemp = new Node(foundString, item, rootDir2, nodeKey, parentKey, (int)Node.NodeType.P_Node, false, OldrootDirPath2,1,"");
																		if(subfolderTemp == null)
																		{
																			var alert1 = new NSAlert
																			{
																				AlertStyle = NSAlertStyle.Critical,
																				Icon = NSImage.ImageNamed(NSImageName.Caution),
																				MessageText = "Memory allocation error during dir4 Tree creation."
																			};
																			alert1.RunModal();
																			LogDll.WriteErrorLog(" Memory allocation error in VC.FDFT2.007");
																			rootLevel = 1;
																			return rootLevel;
																		}
																		inputOSTFilesList.Add(item);
																		subfolderTemp.State = (int)Node.MyImages.P_CHECK_DISABLED;
																		subfolderTemp.Parent = tempNode1;
																		tempNode1.NodeList.Add(subfolderTemp);
																	}
																}

															}

														}

														if (ConstantsDll.mFolder[i].ContainsKey(FolderList) == false)
														{
															ConstantsDll.mFolder[i].Add(FolderList, 0);
															string FName2 = "";
															temp = FolderList.LastIndexOf("/");
															if (temp != -1)
															{
																FName2 = FolderList.Substring(temp + 1);
																string OldrootDirPath1 = item + "/" + FolderList;
																createTreeForSubDir(item, OldrootDirPath1, tempNode1, FName2, fi1.Name, rootDir2, (int)Node.NodeType.dirNode);
															}
															else
															{
																string OldrootDirPath1 = item + "/" + FolderList;

																if (createTreeForSubDir(item, OldrootDirPath1, tempNode1, FolderList, fi1.Name, rootDir2, (int)Node.NodeType.rootNode) == 2)
																{
																	string OldrootDirPath2 = item + "/" + FolderList;
																	Node subfolderTemp = new Node(FolderList, item, rootDir2, nodeKey, parentKey, (int)Node.NodeType.P_Node, false, OldrootDirPath2,1,"");
																	if(tempNode1 == null)
																	{
																		var alert1 = new NSAlert
																		{
																			AlertStyle = NSAlertStyle.Critical,
																			Icon = NSImage.ImageNamed(NSImageName.Caution),
																			MessageText = "Memory allocation error during dir4 Tree creation."
																		};
																		alert1.RunModal();
																		LogDll.WriteErrorLog(" Memory allocation error in VC.FDFT2.008");
																		rootLevel = 1;
																		return rootLevel;
																	}
																	inputOSTFilesList.Add(item);
																	subfolderTemp.State = (int)Node.MyImages.P_CHECK_DISABLED;
																	subfolderTemp.Parent = tempNode1;
																	tempNode1.NodeList.Add(subfolderTemp);
																}
															}

														}
													}
													catch (Exception e)
													{
														string errorMessage = string.Format(ConstantsDll.One, e);
														LogDll.WriteErrorLog(" " + errorMessage + " in VC.FDFT2.009");
													}
												}

											}
										}
										else
										{
											// As in the directory branch, a first message without
											// the header ends reading of this file; FolderFlag is
											// then still 0, so GFlag is cleared after the loop.
											if (msgIndex == 0)
											{
												break;
											}
										}
										BeginInvokeOnMainThread(delegate
										{
											//Update Status Update
											RefreshTab2();
										});
										msgIndex++;
										try
										{
											eachMsg = reader.ReadNextMessage();
										}
										catch (Exception e)
										{
											string errorMessage = string.Format(ConstantsDll.One, e);
											LogDll.WriteErrorLog(" " + errorMessage + " in VC.FDFT2.010");
											eachMsg = null;
											eachMsg = reader.ReadNextMessage();
										}
									}
									catch (Exception e3)
									{
										string errorMessage = string.Format(ConstantsDll.One, e3);
										LogDll.WriteErrorLog(" " + errorMessage + " in VC.FDFT2.011");
									}
								}
								if (FolderFlag == 0)
								{
									tempNode1.GFlag = 0;
								}
							}
						}
					}
				}
				// The count includes repeats added for folder nodes, but every entry follows the
				// creation of a file node, so 2 is returned only when no file node was created at
				// all.
				if (inputOSTFilesList.Count == 0)
				{
					rootLevel = 2;
					return rootLevel;
				}
				rootLevel = 0;
			}
			catch (Exception e2)
			{
				// An exception reaching here, such as one from walking a directory, ends the whole
				// scan with 1 and leaves whatever part of the tree was already built.
				string errorMessage = string.Format(ConstantsDll.One, e2);
				LogDll.WriteErrorLog(" " + errorMessage + " in VC.FDFT2.020");
				rootLevel = 1;
			}
			return rootLevel;
		}

		/// <summary>
		/// Adds the folder path encoded in item under the file node tempObj and returns 0 after
		/// adding a leaf for its last segment. newStr is the file's path and item is that path, a
		/// slash and the folder path, so FindNode sees only the folder path. Returns 1 when the
		/// last segment already names the deepest existing node, when getSubDirInfo gives null or
		/// on an exception, and 2 when the lookup left tempNode null and flag is 1. New nodes are
		/// P_Node, keyed 11 and 11, with strRootG as display path.
		/// </summary>
		public int createTreeForSubDir(string newStr, string item, Node tempObj, string LName, string FName, string strRootG, int flag)
		{
			try
			{
				Node tempNode = tempObj;
				int foundLevel = 0;
				// FindNode replaces tempNode with the deepest match for the folder path's leading
				// segments, or with null when the first of them is not found at or below tempObj.
				// A single-segment folder has no leading segments, so tempNode stays tempObj and
				// nodefound is 0.
				int nodefound = FindNode(ref tempNode, newStr, item, ref foundLevel);

				if ((tempNode == null) && (flag == 1))
				{
					return 2;
				}
				try
				{
					// When the deepest match already carries the folder's last segment as its
					// name, the folder exists and nothing is added. A null tempNode makes the Name
					// read throw; that is logged and the build goes on.
					int temp = item.LastIndexOf("/"); 
					if ((temp != -1))
					{
						string LName1 = item.Substring(temp+1);
						try
						{
							if(LName1 == tempNode.Name)
							{
								return 1;
							}
						}
						catch(Exception e)
						{
							string errorMessage = string.Format(ConstantsDll.One, e);
							LogDll.WriteErrorLog(" " + errorMessage + " in VC.CTFSD.001");
						}
					}
				}
				catch(Exception e)
				{
					string errorMessage = string.Format(ConstantsDll.One, e);
					LogDll.WriteErrorLog(" " + errorMessage + " in VC.CTFSD.002");
				}

				Node tempNode1 = null;
				Node tempObj1 = null;
				string[] subdirArr = Constants.class1Obj.getSubDirInfo(newStr, item);
				if (subdirArr == null)
				{
					return 1;
				}
				int SubDirL = subdirArr.Length;
				// When part of the path exists, nodes are added below the deepest match for
				// entries from foundLevel up to but not including the last; the leaf for the last
				// segment is added after both branches.
				if (nodefound == 1)
				{
					tempObj1 = tempNode;
					tempNode1 = tempNode;
					for (int i = foundLevel; i < subdirArr.Length - 1; i++)
					{
						int pos = -1;
						{
							// Each node's stored path is item cut just after the last occurrence
							// of its segment name: for item /data/f/Inbox/Sub/Leaf and segment Sub
							// this gives /data/f/Inbox/Sub.
							pos = item.LastIndexOf(subdirArr[i]);
						}
						string item1 = item.Substring(0, pos + subdirArr[i].Length);
						tempNode1 = new Node(subdirArr[i], newStr, strRootG, 11, 11, (int)Node.NodeType.P_Node, false, item1, 1,"");
						if (tempNode1 == null)
						{
							LogDll.WriteErrorLog("FileInfo1: " + newStr + "FileInfo2: " + item + " Memory allocation error in VC.CTFSD.001");
							return 1;
						}
						tempNode1.State = (int)Node.MyImages.P_CHECK_DISABLED;
						tempNode1.Parent = tempObj1;
						tempObj1.NodeList.Add(tempNode1);

						tempObj1 = tempNode1;
					}
				}
				else
				{
					// Without a match, nodes are added from tempObj for each entry until one
					// equals LName; if none is added first, the leaf goes under the lookup result
					// itself.
					tempNode1 = tempNode;
					tempObj1 = tempObj;
					foreach (string subdirObj in subdirArr)
					{
						if (subdirObj == LName)
						{
							break;
						}
						int pos = -1;
						{
							pos = item.LastIndexOf(subdirObj);
						}
						string item1 = item.Substring(0, pos + subdirObj.Length);
						tempNode1 = new Node(subdirObj, newStr, strRootG, 11, 11, (int)Node.NodeType.P_Node, false, item1, 1,"");
						if (tempNode1 == null)
						{
							LogDll.WriteErrorLog("FileInfo1: " + newStr + "FileInfo2: " + item + " Memory allocation error in VC.CTFSD.002");
							return 1;
						}
						tempNode1.State = (int)Node.MyImages.P_CHECK_DISABLED;
						tempNode1.Parent = tempObj1;
						tempObj1.NodeList.Add(tempNode1);

						tempObj1 = tempNode1;
					}
				}
				string FName2 = "";
				int temp2 = item.Length;
				temp2 = newStr.LastIndexOf("/");
				string rootDir2 = newStr;
				//Last check
				if (temp2 == (newStr.Length - 1))
				{
					rootDir2 = newStr.Remove(newStr.Length - 1);
					temp2 = rootDir2.LastIndexOf("/", StringComparison.Ordinal);
				}
				if ((temp2 != -1))
				{
					FName2 = rootDir2.Substring(temp2 + 1);
				}
				//Above code extracts Root directory name 

				temp2 = item.LastIndexOf("/", StringComparison.Ordinal);
				if ((temp2 != -1))
				{
					string FName1 = item.Substring(0, temp2);
					temp2 = FName1.LastIndexOf(FName2, StringComparison.Ordinal);
					FName1.Substring(temp2);
				}
				// The leaf is named after the last segment of item, and its stored path runs
				// through the end of the last occurrence of that name, which yields item itself.
				FileInfo fi = new FileInfo(item);

				int temp1 = -1;
				temp1 = item.LastIndexOf(fi.Name);

				string item2 = item.Substring(0, temp1 + fi.Name.Length);

				Node childNode = new Node(fi.Name, newStr, strRootG, 11, 11, (int)Node.NodeType.P_Node, false, item2, 1,"");
				if (childNode == null)
				{
					LogDll.WriteErrorLog(" Memory allocation error in VC.CTFSD.003");
					return 1;
				}

				// item, the file path plus folder path, is recorded next to the plain file paths
				// added by FillDataforTab2.
				inputOSTFilesList.Add(item);
				childNode.State = (int)Node.MyImages.P_CHECK_DISABLED;
				childNode.Parent = tempNode1;
				tempNode1.NodeList.Add(childNode);
				return 0;
			}
			catch (Exception e)
			{
				string errorMessage = string.Format(ConstantsDll.One, e);
				LogDll.WriteErrorLog(" " + errorMessage + " in VC.CTFSD.003");
				return 1;
			}
		}



		/// <summary>
		/// Works like FindNode but prefixes the relative path with FName before splitting, so the
		/// search first has to match FName. For root /r, folder /r/A/B and FName F the segments are
		/// F, A and B; F and then A are looked up and the last segment is never searched.
		/// </summary>
		public int FindNodeForDefaultFolder(ref Node node, string root, string folder, ref int foundLevel, string FName)
		{
			try
			{
				string folderFName = folder.Remove(0, root.Length + 1);
				string[] folders;
				folderFName = FName + "/" + folderFName;
				folders = folderFName.Split('/');

				int total = folders.Length;
				int found = 0;
				foundLevel = 0;
				Node tempNode1 = null;
				for (int i = 0; i < total - 1; i++)
				{
					found = 0;
					node = searchFolder(node, folders[i], ref found);
					if (node == null)
					{
						found = 0;
						break;
					}
					tempNode1 = node;
					foundLevel = foundLevel + 1;
				}
				if (foundLevel > 0)
				{
					node = tempNode1;
					return 1;
				}
				return 0;
			}
			catch (Exception e)
			{
				string errorMessage = string.Format(ConstantsDll.One, e);
				LogDll.WriteErrorLog(" " + errorMessage + " in VC.FindNode func");
				return 0;
			}
		}


		/// <summary>
		/// Finds the deepest existing node along folder's path relative to root, searching each
		/// segment but the last in turn, every search starting at the node the previous one found.
		/// Returns 1 with node at the deepest match and foundLevel set to the number of matches,
		/// even if a later segment misses. Returns 0 with node null when the first segment is
		/// missing, or with node unchanged when there is only one segment.
		/// </summary>
		public int FindNode(ref Node node, string root, string folder, ref int foundLevel)
		{
			try
			{
				// root.Length + 1 strips root and the slash after it; a folder shorter than that
				// makes Remove throw, which is logged and returns 0 with node and foundLevel
				// unchanged.
				string folderFName = folder.Remove(0, root.Length + 1);

				string[] folders = folderFName.Split('/');

				int total = folders.Length;
				int found = 0;
				foundLevel = 0;
				Node tempNode1 = null;
				// searchFolder matches by Name anywhere below the current node, not only among its
				// direct children, so a segment can match a deeper node of the same name.
				for (int i = 0; i < total - 1; i++)
				{
					found = 0;
					node = searchFolder(node, folders[i], ref found);
					if (node == null)
					{
						found = 0;
						break;
					}
					tempNode1 = node;
					foundLevel = foundLevel + 1;
				}
				if (foundLevel > 0)
				{
					node = tempNode1;
					return 1;
				}
				return 0;
			}
			catch (Exception e)
			{
				string errorMessage = string.Format(ConstantsDll.One, e);
				LogDll.WriteErrorLog(" " + errorMessage + " in VC.FindNode func");
				return 0;
			}
		}

		/// <summary>
		/// Depth-first, pre-order search by exact Name through leaf, testing node itself before its
		/// children; the first match in child order wins, and setting found to 1 is what stops the
		/// recursion. Returns null for a null node or no match. Callers must pass found as 0, since
		/// an incoming 1 would return the first child's result even when that is null.
		/// </summary>
		public Node searchFolder(Node node, string folder, ref int found)
		{
			try
			{
				if (node == null)
				{
					return null;
				}
				if (node.Name == folder)
				{
					found = 1;
					return node;
				}
				if (node.HasChildren)
				{
					foreach (Node child in node.leaf)
					{
						Node tempNode = searchFolder(child, folder, ref found);
						if (found == 1)
						{
							return tempNode;
						}
					}
				}
				return null;
			}
			catch (Exception e)
			{
				string errorMessage = string.Format(ConstantsDll.One, e);
				LogDll.WriteErrorLog(" " + errorMessage + " in VC.searchFolder func");
				return null;
			}
		}


		/// <summary>
		/// Reloads Tab2Table and expands nodeTree, each top-level node and each of their children;
		/// deeper levels are not expanded here.
		/// </summary>
		public void RefreshTab2()
		{
			try
			{
				Tab2Table.ReloadData();
				Tab2Table.ExpandItem(nodeTree, false);
				if (nodeTree.HasChildren)
				{
					foreach (var item in nodeTree.leaf)
					{
						Tab2Table.ExpandItem(item);
						if (item.HasChildren)
						{
							foreach (var item1 in item.leaf)
							{
								Tab2Table.ExpandItem(item1);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				string errorMessage = string.Format(ConstantsDll.One, e);
				// FillDataforTab2 keeps adding nodes while the refreshes it queues with
				// BeginInvokeOnMainThread run, so enumeration can fail with a collection-modified
				// error; messages containing that text are not logged, other exceptions are.
				if (errorMessage.IndexOf("Collection was modified") == -1)
				{
					LogDll.WriteErrorLog(" " + errorMessage + " in VC.RT2.01");
				}
			}
		}




	}
}
