/*
 * Sets the Aspose Email and Words licenses from embedded Base64 text, and keeps the product's own
 * license record in a line-per-entry file under the user's application-data folder. Each line of
 * that file is encrypted through Security.Encrypt and read back through Security.Decrypt, so a
 * line must be read with the key it was written with. Activation first creates a file holding a
 * header line, then appends the license type, email, key and two marker lines in a fixed order,
 * and ReadLicFromConfigFile reads those values back by line position. The MD5 helpers turn bytes
 * into a 32-character uppercase hex string, which GetEncryptedEmail uses to derive a value from an
 * email address. Most failures are logged through LogDll and become empty strings, error codes or
 * trial defaults instead of exceptions, while the Aspose license setup discards them without
 * logging.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Syncfusion.Licensing;
using Aspose.Words;

namespace MacMBoxExport
{
    public partial class MboxExporter
    {
        // Reads an encoded and compiled .lic file.
        public void ReadEncodedLic()
        {
            // Set Aspose.Email License
            try
            {
                // Decodes the Base64 text to a UTF-8 string and turns it back into bytes in a
                // MemoryStream, because SetLicense reads the license from a stream. Any failure
                // here, whether bad Base64 or a rejected license, is swallowed without logging, so
                // the Words license below is still attempted.
                var licenseString = Encoding.UTF8.GetString(Convert.FromBase64String("ASPOSE_EMAIL_LICENSE_BASE64_PLACEHOLDER"));
                var stream = new MemoryStream(Encoding.UTF8.GetBytes(licenseString));
                new Aspose.Email.License().SetLicense(stream);
            }
            catch { }

            // Set Aspose Word License
            try
            {
                // Same steps for Aspose.Words; with both catches empty, the method never tells its
                // caller whether either license took effect.
                var licenseString = Encoding.UTF8.GetString(Convert.FromBase64String("ASPOSE_WORDS_LICENSE_BASE64_PLACEHOLDER"));
                var stream = new MemoryStream(Encoding.UTF8.GetBytes(licenseString));
                new Aspose.Words.License().SetLicense(stream);
            }
            catch { }
        }
        /// <summary>
        /// Hashes raw bytes with MD5 and returns the 16-byte digest as uppercase hex; on any
        /// exception it logs the error and returns an empty string, which callers can detect by its
        /// length.
        /// </summary>
        public string GetMD5Hash(byte[] byteInput)
        {
            try
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] hash = md5.ComputeHash(byteInput);

                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < hash.Length; i = i + 1)
                {
                    // X2 gives two uppercase hex digits per byte with a leading zero, e.g. 10
                    // becomes "0A", so a successful result is 32 characters long.
                    sb.Append(hash[i].ToString("X2"));
                }

                return sb.ToString();
            }
            catch (Exception exp)
            {
                // Formatting the exception itself writes its type, message and stack trace to the
                // log, between blank lines.
                string err = string.Format("Error Message: {0}", exp);
                bool ret = LogDll.WriteErrorLog("\r\n" + err + "\r\n\r\n");
                return "";
            }

        }
        /// <summary>
        /// String overload with the same output format, but the text is first converted to ASCII
        /// bytes, so every non-ASCII character becomes '?' before hashing and strings differing
        /// only in such characters hash the same.
        /// </summary>
        public string GetMD5Hash(string strInput)
        {
            try
            {
                byte[] encryptedBytes = Encoding.ASCII.GetBytes(strInput);
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] hash = md5.ComputeHash(encryptedBytes);

                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < hash.Length; i = i + 1)
                {
                    sb.Append(hash[i].ToString("X2"));
                }

                return sb.ToString();
            }
            catch (Exception exp)
            {
                string err = string.Format("Error Message: {0}", exp);
                bool ret = LogDll.WriteErrorLog("\r\n" + err + "\r\n\r\n");
                return "";
            }
        }

        /// <summary>
        /// Derives a 32-character hex value from an email address and a numeric seed: each
        /// character is XORed with the seed as a char, offset by ConstantsDll.newKeyChar, and the
        /// resulting characters are hashed as UTF-8. The same address and seed give the same
        /// result; an empty string means failure, including a null address.
        /// </summary>
        public string GetEncryptedEmail(string strEmailAdd, int iHashCode)
        {
            try
            {
                // The cast keeps only the low 16 bits of the seed, so seeds that differ by a
                // multiple of 65536 produce the same mask.
                char c = (char)iHashCode;
                int len = strEmailAdd.Length;
                char[] cArr = new char[len];

                for (int i = 0; i < len; i = i + 1)
                {
                    // XOR flips the character's bits wherever the mask has them set; e.g. 'a'
                    // (0x61) with a seed of 3 gives 0x62 before the offset is added.
                    int temp = strEmailAdd[i] ^ c;
                    temp = temp + ConstantsDll.newKeyChar;
                    // Casting back to char wraps the sum into 16 bits, so any part of it above
                    // 0xFFFF is lost.
                    cArr[i] = (char)temp;
                }

                // UTF-8 turns each character at or above 0x80 into several bytes, so the hash
                // input can be longer than the address.
                byte[] byteInput = Encoding.UTF8.GetBytes(cArr);
                string strRetHashCode = GetMD5Hash(byteInput);

                // GetMD5Hash returns an empty string when it fails, so anything shorter than a
                // full digest is passed on as failure.
                if (strRetHashCode.Length < 32)
                    return "";
                return strRetHashCode;
            }
            catch (Exception exp)
            {
                string err = string.Format("Error Message: {0}", exp);
                bool ret = LogDll.WriteErrorLog("\r\n" + err + "\r\n\r\n");
                return "";
            }
        }

        /// <summary>
        /// Writes a license record of type, email and key into the config file and returns true on
        /// success. With no config file present it is created directly; otherwise the new record is
        /// built in a spare file first and then swapped in, keeping the previous file as a .old
        /// copy.
        /// </summary>
        public bool ActivateLic(int iLicType, string em, string li, int type = 0)
        {
            string AppDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\" + ConstantsDll.PRODUCTROOTDIR + "\\" + ConstantsDll.PRODUCTNAMEDIR;
            string ConfigFile = AppDir + "\\" + ConstantsDll.CONFIGFILE;
            if (File.Exists(ConfigFile) == false)
            {
                if (CreateNewConfigFileWithLicKey(ConstantsDll.CONFIGFILE, iLicType, em, li, type) != 0)
                    return false;
                return (true);
            }
            {
                // Finds the first unused name of the form _N.txt in the product folder, starting
                // at _1.txt; NewFName starts as the existing config path, so the loop runs at
                // least once and current is never left empty.
                int i = 1;
                string NewFName = ConfigFile;
                string current = "";
                while (File.Exists(NewFName) == true)
                {
                    current = "_" + i.ToString() + ".txt";
                    NewFName = AppDir + "\\" + current;
                    i++;
                }
                if (CreateNewConfigFileWithLicKey(current, iLicType, em, li, type) == 0)
                {
                    try
                    {
                        // Only one backup is kept: an earlier .old file is removed so the Move
                        // below does not fail on an existing target, and if it cannot be removed
                        // activation stops with false.
                        if (File.Exists(ConfigFile + ".old"))
                        {
                            File.Delete(ConfigFile + ".old"); // Delete
                        }
                    }
                    catch (Exception exp)
                    {
                        string err = string.Format("Error Message: {0}", exp);
                        bool ret1 = LogDll.WriteErrorLog("\r\n" + DateTime.Now + " " + err + "\tIn Rename Confi File\r\n\r\n");
                        return false;
                    }
                    // Renames the current config to .old; an exception from this Move or the next
                    // one is not caught here and reaches the caller.
                    System.IO.File.Move(ConfigFile, ConfigFile + ".old");
                    // With the old file moved away the config path should be free, so the spare
                    // file takes its name; if the path is still occupied, that file is deleted and
                    // the record is written straight under the config name.
                    if (!File.Exists(ConfigFile))
                    {
                        System.IO.File.Move(AppDir + "\\" + current, ConfigFile);
                    }
                    else
                    {
                        try
                        {
                            File.Delete(ConfigFile);
                        }
                        catch (Exception exp)
                        {
                            string err = string.Format("Error Message: {0}", exp);
                            bool ret = LogDll.WriteErrorLog("\r\n" + DateTime.Now + " " + err + "\tIn Rename Confi File03\r\n\r\n");
                            return false;
                        }
                        if (CreateNewConfigFileWithLicKey(ConstantsDll.CONFIGFILE, iLicType, em, li, type) != 0)
                            return false;
                    }
                }
            }
            return (true);
        }

        /// <summary>
        /// Builds a complete record in the named file inside the product folder, returning 0 on
        /// success or -1 on failure. The order of writes defines the layout ReadLicFromConfigFile
        /// reads by position: header, type text, email, key, then two marker lines unless the type
        /// is invalid.
        /// </summary>
        public int CreateNewConfigFileWithLicKey(string strFile, int iLicType, string em, string li, int type = 0)
        {
            try
            {
                // Starts from a fresh file holding only the encrypted header line; an existing
                // file of that name is overwritten.
                if (CreateConfigFile(strFile) != 0)
                {
                    return (-1);
                }
                string licType = "";
                // Maps the numeric type to its stored description; a code matching none of the
                // four leaves licType empty, and it is still written as the type entry, so later
                // lines keep their positions.
                if (iLicType == ConstantsDll.INVALID_LIC)
                { licType = ConstantsDll.INVALIDLICDESC; }
                else if (iLicType == ConstantsDll.TRIAL_LIC)
                { licType = ConstantsDll.TRIALLICDESC; }
                else if (iLicType == ConstantsDll.NORMAL_LIC)
                { licType = ConstantsDll.NORMALLICDESC; }
                else if (iLicType == ConstantsDll.MYLICENCELICWITHMAC)
                { licType = ConstantsDll.MYLICENCEWITHMAC; }
                // Only this first append is checked; the email and key writes below ignore their
                // return codes.
                if (AddEntryInToConfigFile(strFile, licType) != 0)
                {
                    return (-1);
                }
                AddEntryInToConfigFile(strFile, em);
                AddEntryInToConfigFile(strFile, li);
                if (iLicType != ConstantsDll.INVALID_LIC)
                {
                    {
                        // Type 0 selects the NINE24 marker and any other value NINE23;
                        // ReadLicFromConfigFile compares this line with NINE24 to set the label
                        // text.
                        AddEntryInToConfigFile(strFile, (type == 0 ? ConstantsDll.NINE24 : ConstantsDll.NINE23));
                        // A null NINE25 is written as an empty string so the line is still
                        // present.
                        AddEntryInToConfigFile(strFile, ConstantsDll.NINE25 ?? String.Empty);
                    }
                }
                return (0);
            }
            catch (Exception exp)
            {
                string err = string.Format("Error Message: {0}", exp);
                bool ret = LogDll.WriteErrorLog("\r\n" + err + "\tIn Creating with lic key\r\n\r\n");
                return (-1);
            }

        }

        /// <summary>
        /// Creates the product folder under the user's application data if needed and writes a new
        /// file there holding one encrypted header line built from the product folder name and
        /// DCONFIGLINE; returns 0, or -1 after logging.
        /// </summary>
        public int CreateConfigFile(string strFileName)
        {
            try
            {
                string strFolderName = Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData) + "\\" +
                    ConstantsDll.PRODUCTROOTDIR + "\\" + ConstantsDll.PRODUCTNAMEDIR;
                if (Directory.Exists(strFolderName) == false)
                {
                    Directory.CreateDirectory(strFolderName);
                }
                FileStream fs = new FileStream(strFolderName + "\\" + strFileName,
                    FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);
                string strEncData = Security.Encrypt(ConstantsDll.PRODUCTNAMEDIR + "-" + ConstantsDll.DCONFIGLINE,
                    ConstantsDll.ENC_DEC_KEY);
                sw.WriteLine(strEncData);
                sw.Close();
                fs.Close();
            }
            catch (Exception exp)
            {
                string err = string.Format("Error Message: {0}", exp);
                bool ret = LogDll.WriteErrorLog("\r\n" + err + "\tIn Configfile creation\r\n\r\n");
                return (-1);
            }
            return (0);
        }

        /// <summary>
        /// Appends one encrypted line to the named file in the product folder, creating the file if
        /// absent; the folder is not created here, so a missing folder makes it log and return -1.
        /// </summary>
        public int AddEntryInToConfigFile(string strFileName, string strData)
        {
            try
            {
                string strFolderName = Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData) + "\\" +
                    ConstantsDll.PRODUCTROOTDIR + "\\" + ConstantsDll.PRODUCTNAMEDIR;
                FileStream fs = new FileStream(strFolderName + "\\" + strFileName,
                    FileMode.Append, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);
                // Encrypts with ENC_DEC_KEY, the key that ReadEntryFromConfigFile and
                // ReadLicFromConfigFile decrypt with.
                string strEncData = Security.Encrypt(strData, ConstantsDll.ENC_DEC_KEY);
                sw.WriteLine(strEncData);
                sw.Close();
                fs.Close();
            }
            catch (Exception exp)
            {
                string err = string.Format("Error Message: {0}", exp);
                bool ret = LogDll.WriteErrorLog("\r\n" + err + "\tIn reading config file\r\n\r\n");
                return (-1);
            }
            return (0);
        }

        /// <summary>
        /// Returns the text after the "|**|" marker on the first decrypted line containing it, or
        /// an empty string if no line does. A missing file or any error yields ConstantsDll.TRIAL,
        /// so callers see a trial both before activation and when the file cannot be read.
        /// </summary>
        public string ReadEntryFromConfigFile()
        {
            string strFilter = "|**|";
            string strUserData = "";
            string strFullFileName;
            string strFileName, strDataIn;
            try
            {
                strFullFileName = Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData) + "\\" +
                    ConstantsDll.PRODUCTROOTDIR + "\\" + ConstantsDll.PRODUCTNAMEDIR + "\\"
                    + ConstantsDll.CONFIGFILE;
                if (File.Exists(strFullFileName) == false)
                {
                    return (ConstantsDll.TRIAL);
                }
                FileStream fs = new FileStream(strFullFileName, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                while ((strFileName = sr.ReadLine()) != null)
                {
                    strDataIn = Security.Decrypt(strFileName, ConstantsDll.ENC_DEC_KEY);
                    if (strDataIn.Contains(strFilter) == true)
                    {
                        // Substring skips as many characters as the marker has, so it removes the
                        // marker only when the line starts with it; e.g. "|**|X" gives "X".
                        strUserData = strDataIn.Substring(strFilter.Length);
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                string err = string.Format("Error Message: {0}", exp);
                bool ret = LogDll.WriteErrorLog("\r\n" + err + "\tIn getting lic type\r\n\r\n");
                strUserData = ConstantsDll.TRIAL;
            }
            return (strUserData);
        }

        /// <summary>
        /// Fills type, email and key from the config file by line position, using the RECORDTOFETCH
        /// values as indexes, and updates the shared ConstantsDll.LabelText and NINE25. Returns
        /// NO_ERROR only when a type was found; a missing file, an exception or a type line without
        /// the marker gives PROBLEMATIC_LIC.
        /// </summary>
        public int ReadLicFromConfigFile(ref string type, ref string email, ref string lic)
        {
            // Outputs and the label are reset first, so a failed read leaves no values from an
            // earlier call.
            email = string.Empty; lic=string.Empty; type =string.Empty;
            ConstantsDll.LabelText = ConstantsDll.NINE23;
            string strFilter = "|**|";

            string strFullFileName;
            try
            {
                string strFileName;
                strFullFileName = Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData) + "\\" +
                    ConstantsDll.PRODUCTROOTDIR + "\\" + ConstantsDll.PRODUCTNAMEDIR + "\\"
                    + ConstantsDll.CONFIGFILE;
                if (File.Exists(strFullFileName) == false)
                {
                    return (((int)TExceptionError.PROBLEMATIC_LIC));
                }
                FileStream fs = new FileStream(strFullFileName, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                int iLineNumber = 0;

                while ((strFileName = sr.ReadLine()) != null)
                {
                    string strDataIn = Security.Decrypt(strFileName, ConstantsDll.ENC_DEC_KEY);
                    switch (iLineNumber)
                    {
                        case (int)RECORDTOFETCH.TYPE:
                            {
                                //Lic Type
                                if (strDataIn.Contains(strFilter) == true)
                                {
                                    type = strDataIn.Substring(strFilter.Length);
                                }
                                break;
                            }
                        case (int)RECORDTOFETCH.EMAIL:
                            {
                                // email
                                email = strDataIn;
                                break;
                            }
                        case (int)RECORDTOFETCH.KEY:
                            {
                                // Key
                                lic = strDataIn;
                                break;
                            }
                        case (int)RECORDTOFETCH.LT:
                            {
                                // Only an exact match with NINE24 keeps NINE24; any other content
                                // falls back to NINE23.
                                ConstantsDll.LabelText = strDataIn == ConstantsDll.NINE24 ? ConstantsDll.NINE24 : ConstantsDll.NINE23;
                                break;
                            }
                        case (int)RECORDTOFETCH.X2B4:
                            {
                                // Overwrites the shared NINE25 value, which
                                // CreateNewConfigFileWithLicKey writes out again on the next
                                // activation.
                                ConstantsDll.NINE25 = strDataIn;
                                break;
                            }
                        default:
                            break;
                    }
                    // The counter advances for every line, header included, so these positions
                    // must match the write order in CreateNewConfigFileWithLicKey; lines past the
                    // known indexes fall to default and are ignored.
                    iLineNumber = iLineNumber + 1;
                }
                if (type.Length > 0)
                {
                    return (((int)TExceptionError.NO_ERROR));
                }
            }
            catch (Exception exp)
            {
                string err = string.Format("Error Message: {0}", exp);
                bool ret = LogDll.WriteErrorLog("\r\n" + err + "\tIn getting lic details\r\n\r\n");
            }
            return ((int)TExceptionError.PROBLEMATIC_LIC);
        }

        /// <summary>
        /// Classifies the license from the config file: a missing file counts as trial, the first
        /// decrypted line whose text after "|**|" equals TRIAL or NORMAL decides the result, and
        /// anything else, or an exception, gives INVALID_LIC.
        /// </summary>
        public int CheckProductType()
        {
            string strFilter = "|**|";
            string strFName;
            string strData;
            int iRetType = ConstantsDll.INVALID_LIC;
            try
            {
                strFName = Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData) + "\\" +
                    ConstantsDll.PRODUCTROOTDIR + "\\" + ConstantsDll.PRODUCTNAMEDIR + "\\"
                    + ConstantsDll.CONFIGFILE;
                if (File.Exists(strFName) == false)
                {
                    return ConstantsDll.TRIAL_LIC; // File does not exist, so trial
                }
                FileStream fs = new FileStream(strFName, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                while ((strData = sr.ReadLine()) != null)
                {
                    // Decrypts with SECURITY_KEY, the key the one-argument AddEntryInToConfigFile
                    // writes with, not ENC_DEC_KEY.
                    string strDataIn = Security.Decrypt(strData, ConstantsDll.SECURITY_KEY);
                    if (strDataIn.Contains(strFilter) == true)
                    {
                        // A marker line with any other text does not end the loop, so later lines
                        // can still decide the type.
                        string strTempDummy = strDataIn.Substring(strFilter.Length);
                        if (strTempDummy == ConstantsDll.TRIAL)
                        {
                            iRetType = ConstantsDll.TRIAL_LIC;
                            break;
                        }
                        else if (strTempDummy == ConstantsDll.NORMAL)
                        {
                            iRetType = ConstantsDll.NORMAL_LIC;
                            break;
                        }
                    }
                }
                return (iRetType);
            }
            catch (Exception exp)
            {
                string err = string.Format("Error Message: {0}", exp);
                bool ret = LogDll.WriteErrorLog("\r\n" + err + "\tIn checking Product type\r\n\r\n");
                return ConstantsDll.INVALID_LIC;
            }
        }

        /// <summary>
        /// Replaces the whole config file with a single line encrypted with SECURITY_KEY, since
        /// FileMode.Create truncates existing content. A failure is only logged, so the caller
        /// cannot tell whether the write happened, and the product folder must already exist.
        /// </summary>
        public void AddEntryInToConfigFile(string strData)
        {
            try
            {
                FileStream fs = new FileStream(Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData) + "\\" +
                    ConstantsDll.PRODUCTROOTDIR + "\\" + ConstantsDll.PRODUCTNAMEDIR + "\\"
                    + ConstantsDll.CONFIGFILE,
                   FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);
                string strEncData = Security.Encrypt(strData, ConstantsDll.SECURITY_KEY);
                sw.WriteLine(strEncData);
                sw.Close();
                fs.Close();
            }
            catch (Exception exp)
            {
                string err = string.Format("Error Message: {0}", exp);
                bool ret = LogDll.WriteErrorLog("\r\n" + err + "\r\n\r\n");
            }
        }
    }
}
