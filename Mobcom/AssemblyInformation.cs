/*
 * Reports the identity and metadata of the assembly that defines the Default type, through
 * read-only properties that query that assembly by reflection on every get. The constructor fixes
 * the anchor type once. Name and version come from the AssemblyName, the text fields from
 * assembly-level attributes, and the phone text is a constant.
 */
using System;
using System.Reflection;

namespace Mobcom
{
    /// <summary>
    /// Summary description for AssemblyInformation.
    /// </summary>
    public class AssemblyInformation
    {
        /// <summary>
        /// Anchor type; every property finds its assembly through it.
        /// </summary>
        private System.Type myType;
        public AssemblyInformation()
        {
            myType = typeof(Default);
        }
        #region Informações do Assembly
        public string AsmName
        {
            get
            {
                return myType.Assembly.GetName().Name;
            }
        }
        public string AsmFQName
        {
            get
            {
                // FullName adds version, culture and public key token to the simple name.
                return myType.Assembly.GetName().FullName;
            }
        }
        public string CodeBase
        {
            get
            {
                // CodeBase gives the location as a URI string, not a plain file path.
                return myType.Assembly.CodeBase;
            }
        }
        public string Copyright
        {
            get
            {
                Type AsmCopyrightAttr = typeof(AssemblyCopyrightAttribute);
                // Index 0 assumes the attribute is declared; if it is missing, the array is empty
                // and the get throws IndexOutOfRangeException. The same holds for the four getters
                // below.
                return ((AssemblyCopyrightAttribute)myType.Assembly.GetCustomAttributes(AsmCopyrightAttr, false)[0]).Copyright;
            }
        }
        public string Company
        {
            get
            {
                Type AsmCompanyAttr = typeof(AssemblyCompanyAttribute);
                return ((AssemblyCompanyAttribute)myType.Assembly.GetCustomAttributes(AsmCompanyAttr, false)[0]).Company;
            }
        }
        public string Description
        {
            get
            {
                Type AsmDescAttr = typeof(AssemblyDescriptionAttribute);
                return ((AssemblyDescriptionAttribute)myType.Assembly.GetCustomAttributes(AsmDescAttr, false)[0]).Description;
            }
        }
        public string Product
        {
            get
            {
                Type AsmProdAttr = typeof(AssemblyProductAttribute);
                return ((AssemblyProductAttribute)myType.Assembly.GetCustomAttributes(AsmProdAttr, false)[0]).Product;
            }
        }
        public string Title
        {
            get
            {
                Type AsmTitleAttr = typeof(AssemblyTitleAttribute);
                return ((AssemblyTitleAttribute)myType.Assembly.GetCustomAttributes(AsmTitleAttr, false)[0]).Title;
            }
        }
        public string Version
        {
            get
            {
                return myType.Assembly.GetName().Version.ToString();
            }
        }
        public string VersionComplete
        {
            get
            {
                return myType.Assembly.GetName().Version.ToString();
            }
        }
        public string Fone
        {
            get
            {
                // Fixed text, not read from the assembly.
                return "(00) 5555-0100";
            }
        }
        #endregion
    }
}
