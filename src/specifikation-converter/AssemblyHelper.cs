using System;
using System.Reflection;
using System.Diagnostics;
using System.IO;

namespace Dravilor.Specification.Converter
{
    class AssemblyHelper
    {
        #region Fields
        /// <summary>
        /// The product name comes from the file version resource of the executing assembly's file,
        /// not from the assembly name.
        /// </summary>
        internal string FileName = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductName;
        /// <summary>
        /// The four version parts are captured at construction and joined with dots by
        /// AssemblyVersion.
        /// </summary>
        internal int Major = System.Reflection.Assembly.GetCallingAssembly().GetName().Version.Major;
        internal int Minor = System.Reflection.Assembly.GetCallingAssembly().GetName().Version.Minor;
        internal int Build = System.Reflection.Assembly.GetCallingAssembly().GetName().Version.Build;
        internal int Rev = System.Reflection.Assembly.GetCallingAssembly().GetName().Version.Revision;
        #endregion

        #region Properties
        public string AssemblyVersion
        {
            get
            {
                return String.Format("{0}.{1}.{2}.{3}", Major, Minor, Build, Rev);
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                // Returns an empty string when the attribute is absent, so the banner still
                // prints; the company property follows the same pattern.
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }

        public string PdfToTextPath
        {
            get
            {
                // For a program in folder X this yields X, then an xpdf subfolder, then
                // pdftotext.exe, joined with the platform separator.
                return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
                            Path.DirectorySeparatorChar + "xpdf" + Path.DirectorySeparatorChar + "pdftotext.exe";
            }
        }


        #endregion


    }
}
