/*
 * Keeps licensing state in a 5504-byte file image held in memory, where fixed offsets hold
 * strings, flags and dates, and exposes that state as static properties that read and write the
 * image directly. Initialize must run first, because every property reads buffer. It picks a file
 * from the portable, standard, machine-specific and temp locations, creates a trial image if none
 * exists, loads it, applies the trial, clock and application checks, and saves. GetLicense asks a
 * web service for the key's status and rewrites the flags, which Update, Register and
 * RegisterPortable then persist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Ionic.Zlib;

namespace Galnevex.Library
{
    public class License
    {
        /// <summary>
        /// Number of trial days allowed. It is kept only in memory and stays 0 until set through
        /// TrialDays, so it should be set before Initialize runs.
        /// </summary>
        static int trialDays;

        /// <summary>
        /// Path of the license file actually in use, chosen by Initialize; SaveLicense writes here.
        /// </summary>
        static string fileName;
        /// <summary>
        /// Fallback location under the temp folder, used when no other license file is found.
        /// </summary>
        static string hiddenFileName;
        /// <summary>
        /// Path in the application folder whose name is derived from the machine name, so each
        /// computer looks for its own file.
        /// </summary>
        static string encodedFileName;
        /// <summary>
        /// In-memory image of the license file. String slots of 65 bytes start at offset 0, one
        /// byte per flag starts at 4160, and 8-byte dates start at 4992. Properties change only
        /// this image; SaveLicense or Register put it on disk.
        /// </summary>
        static byte[] buffer;
        /// <summary>
        /// True only when portable.lic on a removable drive was chosen; GetLicense then reports the
        /// device as PORTABLE.
        /// </summary>
        static bool isPortable;

        static string versionOS;

        #region metody
        public static void Initialize()
        {
            string currentPath = Utils.CurrentPath;

            versionOS = Environment.OSVersion.ToString();

            bool isRemovable = false;
            isPortable = false;
            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                // The application counts as removable when its path starts with a removable
                // drive's root, e.g. E:\ for E:\App\.
                if (currentPath.IndexOf(driveInfo.Name) == 0 && driveInfo.DriveType == DriveType.Removable)
                {
                    isRemovable = true;
                    break;
                }
            }

            // The name is built from the first two subtitle characters: the first is lowercased
            // and shifted up by one, the second is kept. For example, "Kasa" gives "lavx64.bin",
            // and a subtitle shorter than two characters throws.
            hiddenFileName = Utils.TempPath;
            hiddenFileName += (char)(Main.Subtitle.Substring(0, 1).ToLower()[0] + 1);
            hiddenFileName += Main.Subtitle.Substring(1, 1);
            hiddenFileName += "vx64.bin";

            encodedFileName = currentPath;
            // Each machine name character is substituted: A–J become 9–0, K–Z become z–k, 0–9
            // become j–a, and any other character is dropped. For example, "PC1" gives "u7i.dat".
            for (int i = 0; i < Environment.MachineName.Length; i++)
            {
                switch (Environment.MachineName[i])
                {
                    case 'A': encodedFileName += "9"; break;
                    case 'B': encodedFileName += "8"; break;
                    case 'C': encodedFileName += "7"; break;
                    case 'D': encodedFileName += "6"; break;
                    case 'E': encodedFileName += "5"; break;
                    case 'F': encodedFileName += "4"; break;
                    case 'G': encodedFileName += "3"; break;
                    case 'H': encodedFileName += "2"; break;
                    case 'I': encodedFileName += "1"; break;
                    case 'J': encodedFileName += "0"; break;

                    case 'K': encodedFileName += "z"; break;
                    case 'L': encodedFileName += "y"; break;
                    case 'M': encodedFileName += "x"; break;
                    case 'N': encodedFileName += "w"; break;
                    case 'O': encodedFileName += "v"; break;
                    case 'P': encodedFileName += "u"; break;
                    case 'Q': encodedFileName += "t"; break;
                    case 'R': encodedFileName += "s"; break;
                    case 'S': encodedFileName += "r"; break;
                    case 'T': encodedFileName += "q"; break;
                    case 'U': encodedFileName += "p"; break;
                    case 'V': encodedFileName += "o"; break;
                    case 'W': encodedFileName += "n"; break;
                    case 'X': encodedFileName += "m"; break;
                    case 'Y': encodedFileName += "l"; break;
                    case 'Z': encodedFileName += "k"; break;

                    case '0': encodedFileName += "j"; break;
                    case '1': encodedFileName += "i"; break;
                    case '2': encodedFileName += "h"; break;
                    case '3': encodedFileName += "g"; break;
                    case '4': encodedFileName += "f"; break;
                    case '5': encodedFileName += "e"; break;
                    case '6': encodedFileName += "d"; break;
                    case '7': encodedFileName += "c"; break;
                    case '8': encodedFileName += "b"; break;
                    case '9': encodedFileName += "a"; break;
                }
            }
            encodedFileName += ".dat";

            // Priority order: portable.lic only when running from a removable drive, then
            // library.dat, then the machine-specific file only when not, and finally the temp
            // file.
            if (File.Exists(currentPath + "portable.lic") && isRemovable) //jest plik licencji portable
            {
                fileName = currentPath + "portable.lic";
                isPortable = true;
            }
            else if (File.Exists(currentPath + "library.dat") && !isRemovable) //jest standardowy plik licencji
            {
                fileName = currentPath + "library.dat";
            }
            else if (File.Exists(encodedFileName) && !isRemovable) //jest ukryty plik licencji
            {
                fileName = encodedFileName;
            }
            else
            {
                fileName = hiddenFileName;
                if (!File.Exists(fileName))
                {
                    // No file exists anywhere, so a fresh trial image with FirstRun set to now is
                    // built and written, and the read below has a file to load.
                    buffer = new byte[5504]; //bufor do zapisu pliku licencji - w pliku zaszyfrowanym
                    Application = Main.Subtitle;
                    FirstRun = DateTime.Now;
                    IsTrial = true;
                    SaveLicense();
                }
            }

            // Reloads from disk, which also replaces a fresh image just written.
            buffer = File.ReadAllBytes(fileName);
            // Comparing before LastRun is overwritten detects a clock set back since the last run,
            // which locks a trial.
            bool clockSetBack = DateTime.Now < LastRun;
            LastRun = DateTime.Now;

            if (IsTrial)
            {
                // Example: with FirstRun on day 1 and TrialDays 30, the trial locks once LastRun
                // passes day 31.
                if (LastRun > FirstRun.AddDays(TrialDays) || clockSetBack)
                {
                    IsLocked = true;
                }
            }
            // A registered license is tied to the application: the stored and current names are
            // compared by their letters only, and a mismatch locks the license and turns it back
            // into a trial.
            if (!IsTrial && OnlyPolishChars(Application) != OnlyPolishChars(Main.Subtitle))
            {
                IsLocked = true;
                IsTrial = true;
            }

            SaveLicense();
        }

        /// <summary>
        /// Keeps only ASCII letters and uppercases them, e.g. "Kasa-PL 2" gives "KASAPL"; null
        /// input throws.
        /// </summary>
        static string OnlyPolishChars(string input)
        {
            string result = "";
            for (int i = 0; i < input.Length; i++)
            {
                if ((input[i] >= 'A' && input[i] <= 'Z') || (input[i] >= 'a' && input[i] <= 'z'))
                {
                    result += input[i];
                }
            }
            return result.ToUpper();
        }

        /// <summary>
        /// When writing fails, this reports the first run date, key, application and machine name
        /// to a web service. It then locks when the license is unregistered and its first run is
        /// over 20 days old, or when the file does not exist. That lock is set only in the
        /// in-memory image.
        /// </summary>
        static void SaveLicense()
        {
            try
            {
                File.WriteAllBytes(fileName, buffer);
            }
            catch (Exception)
            {
                //ewentualnie brak uprawnień
                System.Net.WebHeaderCollection p = null;
                Internet.Get("https://www.vendor.example/webservices/readonly?date=" + Utils.ToDateTimeString(FirstRun) + "&key=" + Code + "&app=" + Application + "&name=" + Environment.MachineName, p, "");
                if ((!IsRegister && FirstRun.AddDays(20.0) < DateTime.Now) || !File.Exists(fileName))
                {
                    IsLocked = true;
                }
            }
        }

        /// <summary>
        /// Uses paths relative to the working directory. If portable.txt exists, its text is
        /// registered as the key and the machine-specific file is copied over portable.lic. Then
        /// that machine-specific file and the key file are deleted.
        /// </summary>
        public static bool RegisterPortable()
        {
            if (File.Exists("portable.txt"))
            {
                Register(File.ReadAllText("portable.txt"));
                if (File.Exists("portable.lic"))
                {
                    File.Delete("portable.lic");
                }
                File.Copy(encodedFileName, "portable.lic");
                File.Delete(encodedFileName);
                File.Delete("portable.txt");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts exactly five groups of four digits joined by hyphens, e.g.
        /// 1234-5678-9012-3456-7890; spaces or other group lengths fail.
        /// </summary>
        public static bool ValidKey(string key)
        {
            string patterm = @"^\d{4}-\d{4}-\d{4}-\d{4}-\d{4}$";
            return Regex.IsMatch(key, patterm);
        }

        /// <summary>
        /// Posts application, version, key, device and OS version as XML to the license service and
        /// reads a JSON reply. It returns the Status value, or -1 when the reply is empty or
        /// anything throws. It changes only the in-memory image; callers save it.
        /// </summary>
        static int GetLicense()
        {
            try
            {
                XMLBuilder xml = new XMLBuilder();
                xml.Open("License", "", "", "", "", "", "", "", "");
                xml.Add("Application", Main.Subtitle, false, "", "", "", "", "", "", "", "");
                xml.Add2("Version", Utils.ProductVersion, false, "", "", "", "", "", "", "", "");
                xml.Add("Code", Code, false, "", "", "", "", "", "", "", "");
                if (isPortable == false)
                {
                    xml.Add("Device", Environment.MachineName, false, "", "", "", "", "", "", "", "");
                }
                else
                {
                    xml.Add("Device", "PORTABLE", false, "", "", "", "", "", "", "", "");
                }
                xml.Add("System", versionOS, false, "", "", "", "", "", "", "", "");
                xml.Close("License");
                string s = Utils.StreamToString(Internet.Post("https://www.vendor.example/webservices/license", xml.ToStream(), "", null, ""));
                if (s != null && s != "")
                {
                    JSONParser js = new JSONParser(s);
                    int status = Utils.ToInt(js["Status"]);
                    // Status 2 means a valid registration: trial and lock are cleared and the
                    // feature flags are copied from the reply. Status 3 only marks piracy, and any
                    // other value falls back to an unregistered trial.
                    if (status == 2)
                    {
                        IsTrial = false;
                        IsLocked = false;
                        IsRegister = true;
                        IsPiracy = false;
                        IsIllegal = Utils.ToBool(js["IsIllegal"]);
                        IsMultiDataBase = Utils.ToBool(js["IsMultiDataBase"]);
                        IsArchive = Utils.ToBool(js["IsArchive"]);
                        IsCloud = Utils.ToBool(js["IsCloud"]);
                        IsPortable = Utils.ToBool(js["IsPortable"]);
                        IsUpdate = Utils.ToBool(js["IsUpdate"]);
                        EndOfUpdates = Utils.ToDateTime(js["EndOfUpdates"]);
                        string name = js["Licensee"];
                        name = Utils.RemovePolishCharacters(name);
                        // Names longer than 48 characters are cut and given an ellipsis; shorter
                        // ones are stored whole.
                        if (name.Length > 48)
                        {
                            Licensee = Utils.Substring(name, 45) + "...";
                        }
                        else
                        {
                            Licensee = name;
                        }
                        // Storing the current subtitle lets the name check in Initialize pass on
                        // later starts.
                        Application = Main.Subtitle;
                    }
                    else if (status == 3)
                    {
                        IsPiracy = true;
                    }
                    else
                    {
                        IsTrial = true;
                        IsRegister = false;
                    }
                    IsUpgraded = Utils.ToBool(js["IsUpgraded"]);
                    return status;
                }
            }
            catch (Exception)
            {
            }
            return -1;
        }

        public static void Update()
        {
            // Saves only when the service answered; on -1 the file keeps its previous state.
            if (GetLicense() != -1)
            {
                SaveLicense();
            }
        }

        /// <summary>
        /// Sets the key, which Code filters to digits and hyphens, and asks the service. Only a
        /// status 2 reply without the IsIllegal flag is written to disk; any other reply or an
        /// exception returns false.
        /// </summary>
        public static bool Register(string code)
        {
            try
            {
                Code = code;
                if (GetLicense() == 2 && !IsIllegal)
                {
                    // A license held in the temp fallback is written to the machine-specific file
                    // in the application folder instead, which Initialize prefers on later starts
                    // when not on a removable drive.
                    if (fileName == hiddenFileName)
                    {
                        File.WriteAllBytes(encodedFileName, buffer);
                    }
                    else
                    {
                        File.WriteAllBytes(fileName, buffer);
                    }
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        #endregion

        #region literki w pliku
        /// <summary>
        /// Reads the slot at offset index*65: the first byte is the length, and the following bytes
        /// are characters XORed with 213, with zero bytes skipped. For example, index 2 reads its
        /// length at 130 and its characters from 131.
        /// </summary>
        static string GetString(int index)
        {
            int i = index * 65;
            byte b = buffer[i];
            i++;
            int v = i + b;
            string s = "";
            for (int f = i; f < v; f++)
            {
                if (buffer[f] != 0)
                {
                    s += (char)(buffer[f] ^ 213);
                }
            }
            return s;
        }

        /// <summary>
        /// Writes the length byte, then each character's low byte XORed with 213. A slot holds at
        /// most 64 characters, and old bytes past the new length are ignored by GetString.
        /// </summary>
        static void SetString(int index, string value)
        {
            int i = index * 65;
            buffer[i] = (byte)value.Length;
            i++;
            for (int f = 0; f < value.Length; f++)
            {
                buffer[i + f] = (byte)((byte)value[f] ^ 213);
            }
        }
        #endregion

        #region wartości boolowskie w pliku
        /// <summary>
        /// Only the byte value 1 reads as true; for example, index 8 is byte 4168.
        /// </summary>
        static bool GetBool(int index)
        {
            return (buffer[4160 + index] == 1);
        }

        static void SetBool(int index, bool value)
        {
            int i = 4160 + index;
            if (value)
            {
                buffer[i] = 1;
            }
            else
            {
                buffer[i] = 0;
            }
        }
        #endregion

        #region daty w pliku
        /// <summary>
        /// Dates are stored as 8-byte OLE Automation doubles via BitConverter; for example, index 3
        /// starts at 4992 + 24 = 5016.
        /// </summary>
        static DateTime GetDate(int index)
        {
            int i = 4992 + index * 8;
            return DateTime.FromOADate(BitConverter.ToDouble(buffer, i));
        }

        static void SetDate(int index, DateTime value)
        {
            int i = 4992 + index * 8;
            byte[] bytes = BitConverter.GetBytes(value.ToOADate());
            for (int f = 0; f < bytes.Length; f++)
            {
                buffer[i + f] = bytes[f];
            }
        }
        #endregion

        #region publiczne właściwości
        public static int TrialDays
        {
            get { return trialDays; }
            set { trialDays = value; }
        }

        public static string Application
        {
            get { return GetString(2); }
            set { SetString(2, value); }
        }

        public static DateTime FirstRun
        {
            get { return GetDate(0); }
            set { SetDate(0, value); }
        }

        public static DateTime LastRun
        {
            get { return GetDate(1); }
            set { SetDate(1, value); }
        }

        public static DateTime EndOfUpdates
        {
            get { return GetDate(3); }
            set { SetDate(3, value); }
        }

        public static bool IsTrial
        {
            get { return GetBool(0); }
            set { SetBool(0, value); }
        }

        public static bool IsLocked
        {
            get { return GetBool(1); }
            set { SetBool(1, value); }
        }

        public static bool IsRegister
        {
            get { return GetBool(2); }
            set { SetBool(2, value); }
        }

        public static bool IsIllegal
        {
            get { return GetBool(8); }
            set { SetBool(8, value); }
        }

        public static bool IsPiracy
        {
            get { return GetBool(7); }
            set { SetBool(7, value); }
        }

        public static bool IsUpdate
        {
            // While in trial, updates count as allowed whatever the stored flag says.
            get { if (IsTrial) return true; else return GetBool(9); }
            set { SetBool(9, value); }
        }

        public static bool IsUpgraded
        {
            get { return GetBool(10); }
            set { SetBool(10, value); }
        }

        public static bool IsMultiDataBase
        {
            get { return GetBool(3); }
            set { SetBool(3, value); }
        }

        public static bool IsArchive
        {
            get { return GetBool(4); }
            set { SetBool(4, value); }
        }

        public static bool IsCloud
        {
            get { return GetBool(5); }
            set { SetBool(5, value); }
        }

        public static bool IsPortable
        {
            get { return GetBool(6); }
            set { SetBool(6, value); }
        }

        /// <summary>
        /// Stored in string slot 0.
        /// </summary>
        public static string Code
        {
            get { return GetString(0); }
            set
            {
                // Keeps only digits and hyphens, e.g. "1234 5678-90" becomes "12345678-90".
                string v = "";
                for (int i = 0; i < value.Length; i++)
                {
                    if ((value[i] >= '0' && value[i] <= '9') || value[i] == '-')
                    {
                        v += value[i];
                    }
                }
                SetString(0, v);
            }
        }

        public static string Licensee
        {
            get
            {
                string str = GetString(1);
                string Result = "";
                int i = 0;
                while (i < str.Length)
                {
                    if (i < str.Length - 5 && str[i] == '\\' && str[i + 1] == 'u')
                    {
                        string h = str.Substring(i + 2, 4);
                        int val = Convert.ToInt16("0x" + h, 16);
                        Result += Char.ConvertFromUtf32(val);
                        i += 6;
                    }
                    else
                    {
                        Result += str[i++];
                    }
                }
                return Result;
            }
            set
            {
                SetString(1, value);
            }
        }

        /// <summary>
        /// Filled from the environment by Initialize and sent with every license request.
        /// </summary>
        public static string VersionOS
        {
            get { return versionOS; }
            set { versionOS = value; }
        }
        #endregion
    }
}
