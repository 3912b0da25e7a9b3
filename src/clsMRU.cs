/*
 * Keeps a most-recently-used file list as registry values under HKEY_LOCAL_MACHINE, below Software
 * and then the company, product and MRU subkeys. Each file is one value named File followed by its
 * position number. GetMRUKey only opens an existing path, while CreateMRUKey builds any missing
 * levels. Count, DeleteValue and the readers use the first, and SetMRU uses the second. GetMRUList
 * is the core reader that the other readers build on, and SetMRU rewrites and renumbers the whole
 * list on every call.
 */
using System;
using Microsoft.Win32;

namespace EP
{
    public class clsMRU
    {

        //MRU registry key names 
        private const string KEY_SOFTWARE = "Software";
        private const string KEY_COMPANY = "IxnoRel";
        private const string KEY_PRODUCT = "Limnor";
        private const string KEY_MRU = "MRU";
        private const string VAL_NAME = "File";

        /// <summary>
        /// Valid names run from File1 to File36; GetMRUList deletes any other number when it reads
        /// the list.
        /// </summary>
        private static int MAXCOUNT = 36;

        public clsMRU()
        {
        }
        /// <summary>
        /// Opens every level with write access because callers delete values through the returned
        /// key; it yields null as soon as one level is absent and never creates anything.
        /// </summary>
        private static RegistryKey GetMRUKey()
        {
            RegistryKey regKey;

            regKey = Registry.LocalMachine;
            regKey = regKey.OpenSubKey(KEY_SOFTWARE, true);
            if (regKey != null)
            {
                regKey = regKey.OpenSubKey(KEY_COMPANY, true);
                if (regKey != null)
                {
                    regKey = regKey.OpenSubKey(KEY_PRODUCT, true);
                    if (regKey != null)
                    {
                        regKey = regKey.OpenSubKey(KEY_MRU, true);
                    }
                }
            }
            return regKey;
        }
        /// <summary>
        /// Opens or creates each level in turn and closes each parent once its child is in hand,
        /// returning the writable MRU key, or null if a level could not be obtained.
        /// </summary>
        private static RegistryKey CreateMRUKey()
        {
            RegistryKey regKeyRet = null;
            RegistryKey regKey;

            regKey = Registry.LocalMachine;
            RegistryKey regSoftware = regKey.OpenSubKey(KEY_SOFTWARE, true);
            if (regSoftware == null)
            {
                regSoftware = regKey.CreateSubKey(KEY_SOFTWARE);
            }
            if (regSoftware != null)
            {
                RegistryKey regCompany = regSoftware.OpenSubKey(KEY_COMPANY, true);
                if (regCompany == null)
                {
                    regCompany = regSoftware.CreateSubKey(KEY_COMPANY);
                }
                regSoftware.Close();
                if (regCompany != null)
                {
                    RegistryKey regLimnor = regCompany.OpenSubKey(KEY_PRODUCT, true);
                    if (regLimnor == null)
                    {
                        regLimnor = regCompany.CreateSubKey(KEY_PRODUCT);
                    }
                    regCompany.Close();
                    if (regLimnor != null)
                    {
                        regKeyRet = regLimnor.OpenSubKey(KEY_MRU, true);
                        if (regKeyRet == null)
                        {
                            regKeyRet = regLimnor.CreateSubKey(KEY_MRU);
                        }
                        regLimnor.Close();
                    }
                }
            }
            regKey.Close();
            return regKeyRet;
        }
        /// <summary>
        /// Counts every value, including malformed names that GetMRUList would delete; zero when
        /// the key is absent.
        /// </summary>
        public static int Count()
        {
            int iRet = 0;
            RegistryKey rk = GetMRUKey();
            if (rk != null)
            {
                iRet = rk.ValueCount;
                rk.Close();
            }
            return iRet;
        }
        public static void DeleteValue(string sName)
        {
            RegistryKey rk = GetMRUKey();
            if (rk != null)
            {
                // Passing false means a name that does not exist raises no exception.
                rk.DeleteValue(sName, false);
                rk.Close();
            }
        }
        /// <summary>
        /// Returns true only when at least one valid entry remains; otherwise both outputs are
        /// empty arrays, not null.
        /// </summary>
        public static bool GetMRUList(out string[] sNamesOut, out int[] nIndexesOut)
        {
            bool bRet = false;
            sNamesOut = new string[0];
            nIndexesOut = new int[0];
            //
            string[] sNames;
            int[] idx = null;
            RegistryKey rk = GetMRUKey();
            if (rk != null)
            {
                sNames = rk.GetValueNames();
                idx = new int[sNames.Length];
                if (sNames.Length > 0)
                {
                    int i;
                    string s, sI;
                    for (i = 0; i < sNames.Length; i++)
                    {
                        // Each entry starts invalid; only a name beginning with VAL_NAME whose
                        // remainder parses as a short gets a real position, and a parse failure
                        // stays -1 through the catch.
                        idx[i] = -1;
                        s = sNames[i].Substring(0, 4);
                        if (s.CompareTo(VAL_NAME) == 0)
                        {
                            sI = sNames[i].Substring(4);
                            try
                            {
                                idx[i] = short.Parse(sI);
                            }
                            catch
                            {
                                idx[i] = -1;
                            }
                        }
                        // Example: File3 keeps 3, while File0, File40 and Filex are deleted from
                        // the registry here and left at -1.
                        if (idx[i] < 1 || idx[i] > MAXCOUNT)
                        {
                            rk.DeleteValue(sNames[i]);
                            idx[i] = -1;
                        }
                    }
                    //sort. assume order already correct. so just few pushings
                    for (i = 1; i < sNames.Length; i++)
                    {
                        // This is an insertion sort that moves the name along with its number. The
                        // inner loop stops at the first pair already in order, so a nearly sorted
                        // list costs little, and -1 entries end up at the front.
                        for (int j = i; j > 0; j--)
                        {
                            if (idx[j] < idx[j - 1])
                            {
                                int k = idx[j];
                                idx[j] = idx[j - 1];
                                idx[j - 1] = k;
                                s = sNames[j];
                                sNames[j] = sNames[j - 1];
                                sNames[j - 1] = s;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    //find first valid record
                    int i1 = -1;
                    // Invalid entries sort to the front, so the first positive index marks where
                    // the usable tail starts; i1 stays -1 when nothing is valid.
                    for (i = 0; i < sNames.Length; i++)
                    {
                        if (idx[i] > 0)
                        {
                            i1 = i;
                            break;
                        }
                    }
                    //
                    if (i1 >= 0)
                    {
                        // Example: Filex, File2 and File1 give -1, 2 and 1, which sort to -1, 1,
                        // 2. That makes i1 1, and the outputs are File1, File2 with indexes 1, 2.
                        sNamesOut = new string[sNames.Length - i1];
                        nIndexesOut = new int[sNames.Length - i1];
                        int j = 0;
                        for (i = i1; i < sNames.Length; i++)
                        {
                            sNamesOut[j] = sNames[i];
                            nIndexesOut[j] = idx[i];
                            j++;
                        }
                        bRet = true;
                    }
                }
                rk.Close();
            }
            return bRet;
        }
        /// <summary>
        /// Adds each entry's stored path, in position order, read through a freshly opened key;
        /// when no valid entry exists, sFiles stays empty and the result is false.
        /// </summary>
        public static bool GetMRUList(out string[] sFiles, out string[] sNames)
        {
            bool bRet = false;
            sFiles = new string[0];
            int[] idx;
            if (GetMRUList(out sNames, out idx))
            {
                RegistryKey rk = GetMRUKey();
                if (rk != null)
                {
                    if (sNames.Length > 0)
                    {
                        sFiles = new string[sNames.Length];
                        for (int i = 0; i < sNames.Length; i++)
                        {
                            sFiles[i] = (string)rk.GetValue(sNames[i]);
                        }
                        bRet = true;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Returns the first path in position order whose file exists. Each earlier entry whose
        /// file is missing, or whose FileInfo throws, is deleted from the registry on the way. The
        /// result is an empty string if no entry survives.
        /// </summary>
        public static string GetMRU()
        {
            string sFile = "";
            string[] sNames;
            int[] idx;
            if (GetMRUList(out sNames, out idx))
            {
                RegistryKey rk = GetMRUKey();
                if (rk != null)
                {
                    if (sNames.Length > 0)
                    {
                        for (int i = 0; i < sNames.Length; i++)
                        {
                            sFile = (string)rk.GetValue(sNames[i]);
                            try
                            {
                                System.IO.FileInfo f = new System.IO.FileInfo(sFile);
                                if (!f.Exists)
                                {
                                    idx[i] = -1;
                                }
                            }
                            catch
                            {
                                idx[i] = -1;
                            }
                            if (idx[i] >= 0)
                            {
                                break;
                            }
                            else
                            {
                                rk.DeleteValue(sNames[i]);
                                sFile = "";
                            }
                        }
                    }
                }
            }
            return sFile;
        }
        /// <summary>
        /// Rewrites the list without sFile's old slot. With bAdd, sFile is written as File1 and the
        /// rest move up one; without it, sFile is only dropped.
        /// </summary>
        public static void SetMRU(string sFile, bool bAdd)
        {
            string[] sNames;
            int[] idx;
            string[] sFiles = new string[0];
            RegistryKey rk = CreateMRUKey();
            if (rk != null)
            {
                // GetMRUList opens and closes the same key; on Mono that also closes rk, so rk is
                // opened again after it.
                bool bList = GetMRUList(out sNames, out idx);
                rk = CreateMRUKey();
                if (bList)
                {
                    if (sNames.Length > 0)
                    {
                        sFiles = new string[sNames.Length];
                        for (int i = 0; i < sFiles.Length; i++)
                        {
                            sFiles[i] = (string)rk.GetValue(sNames[i]);
                            // Blanking the entry equal to sFile keeps it from being written twice;
                            // the loop below skips blank slots.
                            if (sFiles[i].CompareTo(sFile) == 0)
                            {
                                sFiles[i] = "";
                            }
                        }
                        // All old values go before the rewrite, so no stale number survives the
                        // renumbering.
                        for (int i = 0; i < sNames.Length; i++)
                        {
                            rk.DeleteValue(sNames[i]);
                        }
                    }
                }
                int nStart;
                if (bAdd)
                {
                    string sName = VAL_NAME + "1";
                    rk.SetValue(sName, (object)sFile);
                    nStart = 2;
                }
                else
                {
                    nStart = 1;
                }
                // Each kept entry is written at its old position plus nStart, so a blanked slot
                // leaves a gap. Example: for A, B, C with sFile B, bAdd true writes File1=B,
                // File2=A, File4=C, and bAdd false writes File1=A, File3=C. Readers sort by
                // number, so gaps do no harm.
                for (int i = 0; i < sFiles.Length; i++)
                {
                    // Only the first MAXCOUNT old entries are rewritten; with bAdd the last of
                    // them lands at File37, which the next GetMRUList deletes as out of range.
                    if (i > (MAXCOUNT - 1))
                    {
                        break;
                    }
                    if (sFiles[i].Length > 0)
                    {
                        int n = i + nStart;
                        string sName = VAL_NAME + n.ToString();
                        rk.SetValue(sName, (object)sFiles[i]);
                    }
                }
            }
        }
    }
}
