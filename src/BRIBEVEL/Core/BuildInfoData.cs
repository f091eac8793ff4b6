/*
 * Holds build metadata parsed from a small text format: a first line that must read exactly
 * [BuildInfo], then one key: value pair per line. ToString writes the same format, so its output
 * can be passed back to the string constructor. The parameterless constructor leaves every string
 * null and both flags false.
 */
using System;
using System.IO;
using System.Text;

namespace BRIBEVEL.Core
{
    // Class representing info about the current build
    // This is setup by external tools that run prior to
    // application start up
    public class BuildInfoData
    { 
        public string AppVersion { get; set;}
        public string BuildNumber { get; set;}
        public string BuildDate { get; set;}
        public bool IsRetail { get; set;}
        public bool IsUnityDevelopment { get; set;}
        public string CompanyName { get; set;}
        public string ProductName { get; set;}
        public string iPhoneBundleIdentifier { get; set;}

        // Default Constructor        
        public BuildInfoData()
        {
        }

        // Constructor for loading from string        
        public BuildInfoData(string content)
        {
            // Any exception from Load, such as a missing header or a bad boolean, propagates out
            // of this constructor.
            Load(content);
        }

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine("[BuildInfo]");
            s.AppendLine("AppVersion: " + this.AppVersion );
            s.AppendLine("BuildNumber: " + this.BuildNumber);
            s.AppendLine("BuildDate: " + this.BuildDate);
            s.AppendLine("IsRetail: " + this.IsRetail.ToString());
            s.AppendLine("IsUnityDevelopment: " + this.IsUnityDevelopment.ToString());
            s.AppendLine("CompanyName: " + this.CompanyName);
            s.AppendLine("ProductName: " + this.ProductName);
            s.AppendLine("iPhoneBundleIdentifier: " + this.iPhoneBundleIdentifier);
            return s.ToString();
        }

        // Load build info from a data file
        private void Load(string content)
        {
            using (var reader = new StringReader(content))
            {
                // Empty content also fails here, because ReadLine returns null, which never equals
                // the header.
                if (reader.ReadLine() != "[BuildInfo]")
                {
                    throw new Exception("Not a BuildInfo");
                }

                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line != "")
                    {
                        // Lines without a colon are ignored. Only the first colon splits, so
                        // "ProductName: A:B" gives key "ProductName" and value "A:B".
                        int i = line.IndexOf(':');
                        if (i != -1)
                        {
                            // The key is not trimmed, so "AppVersion : 1.2" yields the key
                            // "AppVersion ", which matches no case and is ignored.
                            string key = line.Substring(0, i);
                            string value = line.Substring(i + 1).Trim();

                            // Unknown keys fall through silently, and a key repeated later
                            // overwrites the earlier value.
                            switch (key)
                            {
                                case "AppVersion":
                                    AppVersion = value;
                                    break;
                                case "BuildNumber":
                                    BuildNumber = value;
                                    break;
                                case "BuildDate":
                                    BuildDate = value;
                                    break;
                                case "IsRetail":
                                    // Boolean.Parse accepts True or False in any letter case and
                                    // throws FormatException for anything else, such as 1 or yes.
                                    IsRetail = Boolean.Parse(value);
                                    break;
                                case "IsUnityDevelopment":
                                    IsUnityDevelopment = Boolean.Parse(value);
                                    break;
                                case "CompanyName":
                                    CompanyName = value;
                                    break;
                                case "ProductName":
                                    ProductName = value;
                                    break;
                                case "iPhoneBundleIdentifier":
                                    iPhoneBundleIdentifier = value;
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }
}
