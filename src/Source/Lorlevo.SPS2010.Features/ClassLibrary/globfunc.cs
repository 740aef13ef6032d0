/*
 * Holds the text values that configuration items are compared against, plus the license check run
 * before any ID is generated. CheckLicense decides from a fixed file under the Common Program
 * Files folder. A missing file or any error counts as an expired trial, and a file of exactly 3
 * bytes counts as licensed. A file of any other size is a trial that expires 30 days after its
 * creation time.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;


namespace Lorlevo.SPS2010.Features
{
    static public class globfunc
    {
        /// <summary>
        /// These values are compared with the UseFor and ConfigurationFor columns of configuration
        /// items.
        /// </summary>
        public const string sc_InDocSet = "Documents in Document Set";
        public const string sc_DocSet = "Document Set";
        public const string sc_DocID = "Document ID";
        public const string sc_Scanner = "Scanner Plug-in";
        /// <summary>
        /// Title of the configuration list that GetID opens on the root web.
        /// </summary>
        public const string sConfigName = "Lorlevo Document ID Config";

        //-------------------------------------------------------------------------------------------------------------------

        public static void CheckLicense(ref bool bTrial, ref bool bTrialExpired)
        {
            try
            {
                string sFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\Microsoft Shared\Web Server Extensions\14\template\images\edwaunm.jpg";

                if (!File.Exists(sFile))
                {
                    bTrialExpired = true;
                    bTrial = true;
                }
                else
                {
                    FileInfo fInfo = new FileInfo(sFile);

                    if (fInfo.Length == 3)
                    {
                        bTrial = false;
                        bTrialExpired = false;
                    }
                    else
                    {
                        bTrial = true;
                        // A file created 30 days before today is still valid; at 31 days the trial
                        // is expired.
                        bTrialExpired = fInfo.CreationTime.AddDays(30) < DateTime.Today;
                    }
                }

            }
            catch
            {
                bTrial = true;
                bTrialExpired = true;
            }
        }



      
    }
}
