/*
 * Holds the program's shared texts, numbers and run state as public static fields of one class.
 * Most texts are fetched once through StringTable.Get by number, and most numbers through
 * IntLiterals.GetInt or GetDouble; a flag becomes true when GetInt returns anything nonzero. The
 * rest are literal strings and numbers. Fields are assigned in the order written when the class is
 * first used, so a field built from another, such as TRIALLICDESC from Three, must come after it.
 * None is const or readonly, so any code can overwrite them, and the counters, lists, flags,
 * reader, stream and PDF fields serve as state shared between the steps of an export.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Lookups;

namespace MacMBoxExport
{
	public class ConstantsDll
	{
		/// <summary>
		/// Each StringTable.Get call runs once, when the type is initialised. Fields given the same
		/// number start with the same text, but each is a separate field, so assigning one later
		/// leaves the others as they were.
		/// </summary>
		public static string PRODUCTROOTDIR = StringTable.Get(21360);
		public static string PRODUCTNAME = StringTable.Get(21377);
		public static string PRODUCTNAMELIC = StringTable.Get(21456);
		public static string PRODUCTNAMEDEMO = StringTable.Get(21533);
		public static string PRODUCTNAMEDIR = StringTable.Get(15036);
		public static string PRODUCTNAMEFORIMAGE1 = StringTable.Get(21626);
		public static string PRODUCTNAMEFORIMAGE2 = StringTable.Get(21687);
		public static string FILEEXT = StringTable.Get(21738);
		public static string CONFIGFILE = StringTable.Get(21747);
		public static string WEBSITEURL = StringTable.Get(21772);
		public static string HELPURL = StringTable.Get(21821);
		public static string SUPPORTURL = StringTable.Get(21890);
		/// <summary>
		/// Reads the same entry as HELPURL, so BUYURL and HELPURL start with identical text.
		/// </summary>
		public static string BUYURL = StringTable.Get(21821);
		public static string ABOUTUS_VERSION = StringTable.Get(21965);
		public static string ABOUTUS_COPYRIGHT = StringTable.Get(22058);
		public static string ABOUTUS_WEBSITE = StringTable.Get(22111);
		public static string ABOUTUS_SUPPORT = StringTable.Get(22144);
		public static string ABOUTUS_SALES = StringTable.Get(22185);
		public static string SECURITY_KEY = StringTable.Get(15036);
		public static string ENC_DEC_KEY = StringTable.Get(15036);
		public static string STANDARD_PRODUCTNAME = StringTable.Get(22222);
		public static string PRO_PRODUCTNAME = StringTable.Get(22323);
		public static string MGR_PRODUCTNAME = StringTable.Get(22414);
		public static int HASHCODE1 = IntLiterals.GetInt(5676);
		public static int HASHCODE2 = IntLiterals.GetInt(5680);
		public static int newKeyChar = IntLiterals.GetInt(5684);
		public static int iBKModeG = IntLiterals.GetInt(5688);
		/// <summary>
		/// strProdTypeG, strEmailG and strLicG read the same entry as Three, so all four start
		/// equal until code assigns them.
		/// </summary>
		public static string strProdTypeG = StringTable.Get(6294);
		public static string strEmailG = StringTable.Get(6294);
		public static string strLicG = StringTable.Get(6294);
		/// <summary>
		/// GetInt(5692) != 0 gives true for any nonzero result, whether 1, -1 or 7, and false only
		/// for 0.
		/// </summary>
		public static bool bPDFFlag1 = IntLiterals.GetInt(5692) != 0;
		/// <summary>
		/// Thirty-one entries, so valid indexes run from 0 to 30. The first four read the same
		/// entries as Three, Four, Five and OptionSix.
		/// </summary>
		public static string[] sDateDll = new [] {
			StringTable.Get(6294), StringTable.Get(6363), StringTable.Get(22517), StringTable.Get(22520), StringTable.Get(22523),
			StringTable.Get(22526), StringTable.Get(22529), StringTable.Get(22532), StringTable.Get(22535), StringTable.Get(22538),
			StringTable.Get(22543), StringTable.Get(22548), StringTable.Get(22553), StringTable.Get(22558), StringTable.Get(22563),
			StringTable.Get(22568), StringTable.Get(22573), StringTable.Get(22578), StringTable.Get(22583), StringTable.Get(22588),
			StringTable.Get(22593), StringTable.Get(22598), StringTable.Get(22603), StringTable.Get(22608), StringTable.Get(22613),
			StringTable.Get(22618), StringTable.Get(22623), StringTable.Get(22628), StringTable.Get(22633), StringTable.Get(22638),
			StringTable.Get(22643) };
		/// <summary>
		/// Twelve entries, indexes 0 to 11, not in rising table order: position 5 reads 6607.
		/// Positions 1, 3, 5, 8 and 10 match LabelTenNineteen, FourThree, FourOne, FourTwo and
		/// FourFour.
		/// </summary>
		public static string[] sMonthDll = new [] {
			StringTable.Get(6600), StringTable.Get(6614), StringTable.Get(6621), StringTable.Get(6628), StringTable.Get(6635),
			StringTable.Get(6607), StringTable.Get(6642), StringTable.Get(6649), StringTable.Get(6656), StringTable.Get(6663),
			StringTable.Get(6670), StringTable.Get(6677) };
		/// <summary>
		/// Eighty entries, indexes 0 to 79, read from table numbers that rise by 9 from 22648 to
		/// 23359 (22648 + 79 × 9 = 23359). An index of 80 or more throws IndexOutOfRangeException.
		/// </summary>
		public static string[] sYearDll = new [] {
			StringTable.Get(22648), StringTable.Get(22657), StringTable.Get(22666), StringTable.Get(22675), StringTable.Get(22684),
			StringTable.Get(22693), StringTable.Get(22702), StringTable.Get(22711), StringTable.Get(22720), StringTable.Get(22729),
			StringTable.Get(22738), StringTable.Get(22747), StringTable.Get(22756), StringTable.Get(22765), StringTable.Get(22774),
			StringTable.Get(22783), StringTable.Get(22792), StringTable.Get(22801), StringTable.Get(22810), StringTable.Get(22819),
			StringTable.Get(22828), StringTable.Get(22837), StringTable.Get(22846), StringTable.Get(22855), StringTable.Get(22864),
			StringTable.Get(22873), StringTable.Get(22882), StringTable.Get(22891), StringTable.Get(22900), StringTable.Get(22909),
			StringTable.Get(22918), StringTable.Get(22927), StringTable.Get(22936), StringTable.Get(22945), StringTable.Get(22954),
			StringTable.Get(22963), StringTable.Get(22972), StringTable.Get(22981), StringTable.Get(22990), StringTable.Get(22999),
			StringTable.Get(23008), StringTable.Get(23017), StringTable.Get(23026), StringTable.Get(23035), StringTable.Get(23044),
			StringTable.Get(23053), StringTable.Get(23062), StringTable.Get(23071), StringTable.Get(23080), StringTable.Get(23089),
			StringTable.Get(23098), StringTable.Get(23107), StringTable.Get(23116), StringTable.Get(23125), StringTable.Get(23134),
			StringTable.Get(23143), StringTable.Get(23152), StringTable.Get(23161), StringTable.Get(23170), StringTable.Get(23179),
			StringTable.Get(23188), StringTable.Get(23197), StringTable.Get(23206), StringTable.Get(23215), StringTable.Get(23224),
			StringTable.Get(23233), StringTable.Get(23242), StringTable.Get(23251), StringTable.Get(23260), StringTable.Get(23269),
			StringTable.Get(23278), StringTable.Get(23287), StringTable.Get(23296), StringTable.Get(23305), StringTable.Get(23314),
			StringTable.Get(23323), StringTable.Get(23332), StringTable.Get(23341), StringTable.Get(23350), StringTable.Get(23359) };
		public static string ExportFileLabel = StringTable.Get(23368);
		public static string ActionDetailUrl = StringTable.Get(23435);
		public static string MessageSummaryText = StringTable.Get(23510);
		public static string ReportUrl = StringTable.Get(23579);
		public static string BrowsePath = StringTable.Get(23624);
		/// <summary>
		/// Reads the same entry as Five and sDateDll[2].
		/// </summary>
		public static string ApplicationName = StringTable.Get(22517);
		public static string GroupName = StringTable.Get(23717);
		public static string BrowseWindowTitle = StringTable.Get(23726);
		public static string One = StringTable.Get(5802);
		public static string Two = StringTable.Get(23745);
		/// <summary>
		/// Three, Four and Five are declared above the licence descriptors that append them. If
		/// they were moved below, the descriptors would be built while these fields are still null,
		/// and string concatenation would leave each descriptor as "|**|" alone.
		/// </summary>
		public static string Three = StringTable.Get(6294);
		public static string Four = StringTable.Get(6363);
		public static string Five = StringTable.Get(22517);
		public static string OptionSix = StringTable.Get(22520);
		public static string Seven = StringTable.Get(23754);
		public static string Eight = StringTable.Get(23803);
		public static string Nine = StringTable.Get(23844);
		public static string OptionTen = StringTable.Get(23865);
		/// <summary>
		/// Reads the same entry as PRODUCTROOTDIR.
		/// </summary>
		public static string TenOne = StringTable.Get(21360);
		/// <summary>
		/// The counters start from IntLiterals values and the lists start empty. Nothing in this
		/// class resets them, so a second export in the same process starts from whatever the first
		/// left, unless other code clears them.
		/// </summary>
		public static int iFileCount = IntLiterals.GetInt(6200);
		public static List<int> TotMailCountList = new List<int>();
		public static int iTotalMailCount = IntLiterals.GetInt(6204);
		public static double IntermediateProgress = IntLiterals.GetDouble(6208);
		public static double ProgressValue = IntLiterals.GetDouble(6216);
		public static double IntermediateProgressValue = IntLiterals.GetDouble(6224);
		public static int iExportedMailCount = IntLiterals.GetInt(6232);
		public static List<string> inputListFin = new List<string>();
		/// <summary>
		/// Both dates stay at default(DateTime), which is DateTime.MinValue, until assigned.
		/// </summary>
		public static DateTime nsDate1;
		public static DateTime nsDate2;
		/// <summary>
		/// These four Aspose fields start null and are shared by every caller. This class never
		/// opens, disposes or closes them, so whoever assigns the reader or the FileStream must
		/// release it before replacing it.
		/// </summary>
		public static Aspose.Email.Storage.Mbox.MboxrdStorageReader MBoxSRObj = null;
		public static FileStream fileStreamObj = null;
		public static Aspose.Email.MailMessage mailMessageObj = null;
		public static Aspose.Email.Storage.Mbox.MboxLoadOptions mboxLoadOptions = null;
		/// <summary>
		/// Several of the following fields share entries: TenTwo with TENTHREEEIGHTONE, TwoThree
		/// with TENTHREESIX, TwoFour with TENTHREESEVEN, TwoFive with TENTHREEEIGHTTWO, TwoSix with
		/// TENTHREEEIGHTTHREE, and TwoSeven with TENTHREEEIGHTFIVE.
		/// </summary>
		public static string TenTwo = StringTable.Get(23892);
		public static string TwoThree = StringTable.Get(24032);
		public static string TwoFour = StringTable.Get(24109);
		public static string TwoFive = StringTable.Get(24124);
		public static string TwoSix = StringTable.Get(24318);
		public static string TENTHREEEIGHTFOUR = StringTable.Get(24512);
		public static string TwoSeven = StringTable.Get(24728);
		public static string TwoNine = StringTable.Get(24932);
		public static string TwoEight = StringTable.Get(25031);
		public static string TENTHREEEIGHT = StringTable.Get(25118);
		public static string TENTHREEEIGHTONE = StringTable.Get(23892);
		public static string TENTHREEEIGHTTWO = StringTable.Get(24124);
		public static string TENTHREEEIGHTTHREE = StringTable.Get(24318);
		public static string TENTHREEEIGHTFIVE = StringTable.Get(24728);
		public static string TENTHREESEVEN = StringTable.Get(24109);
		public static string TENTHREESIX = StringTable.Get(24032);
		/// <summary>
		/// Reads the same entry as LabelText.
		/// </summary>
		public static string NINE23 = StringTable.Get(25248);
		public static string NINE24 = StringTable.Get(25261);
		/// <summary>
		/// Literal text. It is not looked up.
		/// </summary>
		public static string NINE25 = "";
		public static string LabelText = StringTable.Get(25248);
		/// <summary>
		/// Reads the same entry as sDateDll[7].
		/// </summary>
		public static string MSAPPLICDETAILSFUNC = StringTable.Get(22532);
		public static string FIVE09 = StringTable.Get(25276);
		public static string FIVE04 = StringTable.Get(25293);
		/// <summary>
		/// imageNames and titles each hold six entries, so any index from 0 to 5 is valid in both.
		/// </summary>
		public static string[] imageNames = new [] { StringTable.Get(25300), StringTable.Get(25309), StringTable.Get(25324), StringTable.Get(25335), StringTable.Get(25342), StringTable.Get(25355) };
		public static string[] titles = new [] { StringTable.Get(25362), StringTable.Get(25371), StringTable.Get(25386), StringTable.Get(25403), StringTable.Get(25410), StringTable.Get(25425) };
		public static int MENURIGHTALIGNEDCOUNT = IntLiterals.GetInt(6292);
		/// <summary>
		/// ThreeOne and ThreeTwo read the same entries as Seven and Eight.
		/// </summary>
		public static string ThreeOne = StringTable.Get(23754);
		public static string ThreeTwo = StringTable.Get(23803);
		public static string ThreeFour = StringTable.Get(19987);
		public static string ThreeFive = StringTable.Get(25440);
		public static string ThreeSeven = StringTable.Get(25463);
		public static string ThreeEight = StringTable.Get(25472);
		public static string ThreeNine = StringTable.Get(25479);
		public static string ThreeSix = StringTable.Get(25486);
		public static string FourZero = StringTable.Get(25501);
		public static string LabelTenNineteen = StringTable.Get(6614);
		public static string FourOne = StringTable.Get(6607);
		public static string FourTwo = StringTable.Get(6656);
		public static string FourThree = StringTable.Get(6628);
		public static string FourFour = StringTable.Get(6670);
		public static string FourFive = StringTable.Get(25520);
		public static string FourSix = StringTable.Get(25527);
		public static string FourSeven = StringTable.Get(25538);
		public static string FourEight = StringTable.Get(25549);
		public static string FourNine = StringTable.Get(25564);
		public static string FiveZero = StringTable.Get(25591);
		public static string FiveOne = StringTable.Get(25895);
		public static string FiveTwo = StringTable.Get(25910);
		public static string FiveThree = StringTable.Get(25927);
		public static string FiveFour = StringTable.Get(25982);
		public static string FiveFive = StringTable.Get(26021);
		public static string FiveSix = StringTable.Get(26042);
		public static string FiveSeven = StringTable.Get(19434);
		public static string FiveEight = StringTable.Get(20967);
		public static string FiveNine = StringTable.Get(26051);
		public static string SixZero = StringTable.Get(26060);
		public static string SixOne = StringTable.Get(26079);
		public static string SixTwo = StringTable.Get(26100);
		public static string SixThree = StringTable.Get(26123);
		public static string SixFour = StringTable.Get(26146);
		public static string SixFive = StringTable.Get(26271);
		public static string MenuSixSix = StringTable.Get(26427);
		public static string SixSeven = StringTable.Get(26464);
		public static string SixEight = StringTable.Get(26503);
		public static string SixNine = StringTable.Get(26707);
		public static string SevenZero = StringTable.Get(26885);
		public static string SevenOne = StringTable.Get(26912);
		public static string SevenTwo = StringTable.Get(26953);
		public static string SevenThree = StringTable.Get(27046);
		public static int ONHUDL = IntLiterals.GetInt(6296);
		public static int TwentyDl = IntLiterals.GetInt(6300);
		public static int TWNIDL = IntLiterals.GetInt(6304);
		public static int FODL = IntLiterals.GetInt(6308);
		public static bool bExImage = IntLiterals.GetInt(6312) != 0;
		/// <summary>
		/// All Tab31 and Tab3Column flags start false, and nothing in this class changes them. Each
		/// keeps its value between exports until other code reassigns it.
		/// </summary>
		public static bool Tab31Flag = false;
		public static bool Tab31FromFlag = false;
		public static bool Tab31ToFlag = false;
		public static bool Tab31CcFlag = false;
		public static bool Tab31SubFlag = false;
		public static bool Tab31BodyFlag = false;
		public static bool Tab31AttFlag = false;
		public static bool Tab31TimeFlag = false;
		public static bool Tab31FlagS = false;
		public static bool Tab31FromFlagS = false;
		public static bool Tab31ToFlagS = false;
		public static bool Tab31SubFlagS = false;
		public static bool Tab3Column1 = false;
		public static bool Tab3Column11 = false;
		public static bool Tab3Column12 = false;
		public static bool Tab3Column13 = false;
		public static bool Tab3Column14 = false;
		public static bool Tab3Column2 = false;
		public static bool Tab3Column21 = false;
		public static bool Tab3Column22 = false;
		/// <summary>
		/// iDateType starts at 0 and the three control strings start at null, so any code that
		/// reads them before the first assignment has to handle null.
		/// </summary>
		public static int iDateType = default(int);
		public static string strFromCtrl;
		public static string strToCtrl;
		public static string strSubCtrl;
		/// <summary>
		/// Both temporary-folder fields read the same entry and start with the same text. Because
		/// they are separate fields, changing one leaves the other as it was.
		/// </summary>
		public static string strTmpFolderEmbedAttachments = StringTable.Get(5843);
		public static string strTmpFolderAddAttachments = StringTable.Get(5843);
		public static string EightOne = StringTable.Get(27075);
		public static string EightTwo = StringTable.Get(12305);
		public static string EightThree = StringTable.Get(27202);
		public static string EightFour = StringTable.Get(13337);
		/// <summary>
		/// Reads the same entry as FILEEXT.
		/// </summary>
		public static string EightFive = StringTable.Get(21738);
		public static string EightSix = StringTable.Get(7168);
		public static string EightSeven = StringTable.Get(7197);
		public static string EightEight = StringTable.Get(7228);
		public static string EightNine = StringTable.Get(7249);
		public static string NineZero = StringTable.Get(7279);
		public static string NineOne = StringTable.Get(27207);
		/// <summary>
		/// pdfDocument starts null. The streams added to mergeStreams are held here, but nothing in
		/// this class closes them or empties the list.
		/// </summary>
		public static Syncfusion.Pdf.PdfDocument pdfDocument = null;
		public static List<Stream> mergeStreams = new List<Stream>();
		public static bool _quitConfirmed = IntLiterals.GetInt(6316) != 0;
		public static string twemojiFolder = StringTable.Get(27228);
		public static bool aDFlag = IntLiterals.GetInt(6320) != 0;
		/// <summary>
		/// Starts as an empty list of dictionaries. Each dictionary maps a string to a count and is
		/// added by other code.
		/// </summary>
		public static List<Dictionary<string, int>> mFolder = new List<Dictionary<string, int>>();
		public static List<int> TotDupCountList = new List<int>();
		public static List<int> TotExportedCountList = new List<int>();
		public static bool StopFlag = default(bool);
		public static int _elapsedSeconds = IntLiterals.GetInt(6324);
		public static string startTime;
		public static string endTime;
		public static string strDestFilePath;
		/// <summary>
		/// The four check-box values start false through default(bool).
		/// </summary>
		public static bool bSelectedChcekBox3Val = default(bool);
		public static bool bSelectedChcekBox4Val = default(bool);
		public static bool bSelectedChcekBox2Val = default(bool);
		public static bool bSelectedChcekBox1Val = default(bool);
		public static string fileNameCon;
		/// <summary>
		/// Licence codes and the type lines written for them. ActivateLic(1) writes the trial
		/// line, (2) the Standard line and (3) the Pro line; each reads back as the edition value
		/// (Three, Four, Five) that the window tests.
		/// </summary>
		public static int INVALID_LIC = 0;
		/// <summary>
		/// The numeric codes 1, 2 and 3 pair in order with TRIALLICDESC, NORMALLICDESC and
		/// MYLICENCEWITHMAC, and INVALID_LIC (0) pairs with INVALIDLICDESC.
		/// </summary>
		public static int TRIAL_LIC = 1;
		public static int NORMAL_LIC = 2;
		public static int MYLICENCELICWITHMAC = 3;
		/// <summary>
		/// INVALIDLICDESC is the bare "|**|" marker, and every other descriptor begins with it.
		/// Removing those four characters from TRIALLICDESC or NORMALLICDESC leaves exactly TRIAL
		/// or NORMAL.
		/// </summary>
		public static string INVALIDLICDESC = "|**|";
		public static string TRIALLICDESC = "|**|" + Three;
		public static string NORMALLICDESC = "|**|" + Four;
		public static string MYLICENCEWITHMAC = "|**|" + Five;
		/// <summary>
		/// TRIAL and NORMAL copy the value Three and Four hold when the type is initialised.
		/// Assigning Three or Four later does not change TRIAL, NORMAL or the descriptors.
		/// </summary>
		public static string TRIAL = Three;
		public static string NORMAL = Four;
		public static string DCONFIGLINE = "CONFIG";
		/// <summary>
		/// Evaluated once, when the type is initialised: with a base directory of "/opt/app/", efl
		/// becomes "/opt/app/msapp".
		/// </summary>
		public static string efl = System.IO.Path.Combine(AppContext.BaseDirectory, "msapp");
		/// <summary>
		/// The trial edition's PDFs carry the protection watermark.
		/// </summary>
		public static string myFileProtect = Three;
		/// <summary>
		/// Ends in "- " so a name can be appended directly: DOCUMENTPROTECTED + "a.pdf" gives
		/// "Document protected - a.pdf".
		/// </summary>
		public static string DOCUMENTPROTECTED = "Document protected - ";
		public static string Hypen = "-";
		public static string underscore = "_";
		public static string Zero = "0";
		public static string Space = " ";
		public static string DblSpace = "  ";
		public static bool boolTrue = true;
		public static bool boolFalse = false;
		/// <summary>
		/// The standard MIME type for a whole e-mail message carried as an attachment.
		/// </summary>
		public static string message_rfc_822 = "message/rfc822";
		/// <summary>
		/// All extensions are lower case with a leading dot, matching the form Path.GetExtension
		/// returns. An ordinal, case-sensitive comparison will not match ".DOCX" or ".JPG".
		/// </summary>
		public static string word_ext = ".doc";
		public static string word_ext2 = ".docx";
		public static string word_ext3 = ".rtf";
		public static string excel_ext = ".xls";
		public static string excel_ext2 = ".xlsx";
		public static string ppt_ext = ".pptx";
		public static string ppt_ext2 = ".ppt";
		public static string txt_ext = ".txt";
		public static string html_ext = ".html";
		public static string html_ext2 = ".htm";
		public static string image_ext = ".jpg";
		public static string image_ext2 = ".jpeg";
		public static string image_ext3 = ".gif";
		public static string image_ext4 = ".png";
		public static string image_ext5 = ".bmp";
		public static string image_ext6 = ".tif";
		/// <summary>
		/// The page-image tool (Debian's pdftoppm): "pdftoppm -png "file.pdf" "prefix"" writes
		/// prefix-1.png, or prefix-01.png when the page numbers need more digits.
		/// </summary>
		public static string pdfToImageTool = "pdftoppm";
		/// <summary>
		/// The pieces join in order to form the tool's argument line: pdfToImageArgs + "a.pdf" +
		/// pdfToImageArgsSeparator + "out/p" + pdfToImageArgsEnd gives -png "a.pdf" "out/p".
		/// </summary>
		public static string pdfToImageArgs = "-png \"";
		public static string pdfToImageArgsSeparator = "\" \"";
		public static string pdfToImageArgsEnd = "\"";
		/// <summary>
		/// The pattern matches any .png name with a hyphen in it, such as p-1.png and p-01.png, and
		/// also any other hyphenated .png file in the same folder.
		/// </summary>
		public static string pageImagePattern = "*-*.png";
		/// <summary>
		/// With prefix "p", "p" + pageNumberSeparator + "1" + ".png" gives p-1.png, and "p" +
		/// pageNumberPaddedSeparator + "1" + ".png" gives p-01.png.
		/// </summary>
		public static string pageNumberSeparator = "-";
		public static string pageNumberPaddedSeparator = "-0";
		/// <summary>
		/// Appended to a base name: "report" + imagePdfSuffix gives "report_images.pdf".
		/// </summary>
		public static string imagePdfSuffix = "_images.pdf";
		/// <summary>
		/// Fixed log prefix, so "GetSavingName: " + message forms one line.
		/// </summary>
		public static string addlog = "GetSavingName: ";
		/// <summary>
		/// Each of these begins with a space so it can follow another text directly, as in "Error:
		/// " + text + " (subject)".
		/// </summary>
		public static string Err_09 = " (subject)";
		public static string Err_10 = " (from)";
		public static string Err_11 = " (date)";
		public static string strError = "Error: ";
		/// <summary>
		/// Each catch suffix is distinct text beginning with a space, so the same message can be
		/// tagged with the handler that wrote it.
		/// </summary>
		public static string catch1 = " in catch1";
		public static string catch2 = " in catch2";
		public static string catch3 = " in catch3";
		public static string catch4 = " in catch4";
		public static string catch5 = " in catch5";
		public static string catch6 = " in catch6";
		public static string catch7 = " in catch7";
		public static string catch8 = " in catch8";
		public static string catch9 = " in catch9";
		public static string catch10 = " in catch10";
		public static string catch11 = " in catch11";
		public static string catch14 = " in catch14";
		public static string catch15 = " in catch15";
		public static string catch20 = " in catch20";
		public static string catch21 = " in catch21";
		public static string catch22 = " in catch22";
		public static string catch23 = " in catch23";
		public static string strLoginFail = "IMAP login failed";
		/// <summary>
		/// The parts of the HTML page that onesix puts around a message's text.
		/// </summary>
		public static string strbr = "<br>";
		/// <summary>
		/// The parts form valid HTML only in this order: strBdy, strTABLE, one or more header rows,
		/// strEndPRE, the message text, then strENDHTML. strEndPRE closes the table and opens the
		/// pre block, and strENDHTML closes pre, body and html.
		/// </summary>
		public static string strBdy = "<html><head><meta charset=\"utf-8\"></head><body>";
		public static string strTABLE = "<table>";
		public static string strMsgDate = "<tr><td><b>Sent:</b></td><td>";
		public static string strFrom = "<tr><td><b>From:</b></td><td>";
		public static string strTo = "<tr><td><b>To:</b></td><td>";
		public static string strCC = "<tr><td><b>Cc:</b></td><td>";
		public static string strBCC = "<tr><td><b>Bcc:</b></td><td>";
		public static string strSubject = "<tr><td><b>Subject:</b></td><td>";
		public static string strAttachements = "<tr><td><b>Attachments:</b></td><td>";
		/// <summary>
		/// Closes each header row: strFrom + "a@b" + strMsgPrint gives
		/// &lt;tr&gt;&lt;td&gt;&lt;b&gt;From:&lt;/b&gt;&lt;/td&gt;&lt;td&gt;a@b&lt;/td&gt;&lt;/tr&gt;.
		/// </summary>
		public static string strMsgPrint = "</td></tr>";
		public static string strEndPRE = "</table><hr><pre>";
		public static string strENDHTML = "</pre></body></html>";
		/// <summary>
		/// IMAP walk and login return codes.
		/// </summary>
		public static int onezero = 0;
		/// <summary>
		/// The codes are 0 and 1 followed by -1 to -7, each held in its own field.
		/// </summary>
		public static int one = 1;
		public static int iminusone = -1;
		public static int iminustwo = -2;
		public static int iminusthree = -3;
		public static int iminusfour = -4;
		public static int iminusfive = -5;
		public static int iminussix = -6;
		public static int iminusseven = -7;
		/// <summary>
		/// Unlike the numbers read through IntLiterals above, these five are written as plain
		/// literals and are not looked up.
		/// </summary>
		public static int sixsixnineone = 6691;
		public static int oneonethreezerozero = 11300;
		public static int sixfiveninefour = 6594;
		public static int sixfivethreetwo = 6532;
		public static int sixfivethreesix = 6536;
	}
}
