/*
 * Reads an update metadata XML file and fills a MateData with the update's name and version, plus
 * a release date for single updates. ParseMateDataFromXML loads the file and then picks a reader
 * by document shape. A MESSAGE/MULTIREQ element sends it to GetMateDataInfoOfUXSP; otherwise a
 * MESSAGE/SIMPLEREQ element sends it to GetMateDataInfoOfIndividual. A missing file or neither
 * shape yields a default MateData. Both readers walk the children of one INSTANCE element, switch
 * on each child's NAME attribute and take its text through GetValueProperty. The single-update
 * path then rewrites the version text, falling back to HandleAbnormalVersionString when that
 * rewrite throws.
 */
using System;
namespace IBM.SystemUpdate.SUAP.Common
{
    ///<summary>
    ///This class supplies methods ParseMateDataFromXML which invoke by Update_Container to parse xml file
    ///</summary>      
	public static class ParseMateDataXML
	{
        private const string MESSAGENode = "MESSAGE";
        private const string MULTIREQNode = "MULTIREQ";
        private const string SIMPLEREQNode = "SIMPLEREQ";
        private const string IMETHODCALLNode = "IMETHODCALL";
        private const string IPARAMVALUENode = "IPARAMVALUE";
		private const string INSTANCENode = "INSTANCE";
        private const string PROPERTYNode = "PROPERTY";
        private const string VALUENode = "VALUE";
        private const string PROPERTYARRAYNode = "PROPERTY.ARRAY";
        private const string VALUEARRAYNode = "VALUE.ARRAY";
                
		private const string CLASSNAMEAtt = "CLASSNAME";
        /// <summary>
        /// Attribute read from each child of the selected INSTANCE; its value decides which
        /// MateData field the child fills.
        /// </summary>
        private const string NAMEAtt = "NAME";

        //These constants are used in parse key/value in IBMPSG_SystemUpdateProduct node
        //for PSB uxspi update
        private const string IBMPSG_SystemUpdateProductValue = "IBMPSG_SystemUpdateProduct";
        /// <summary>
        /// CLASSNAME matched under a top-level SIMPLEREQ, while IBMPSG_SystemUpdateProduct is
        /// matched under MULTIREQ.
        /// </summary>
        private const string IBMPSG_SystemUpdateElementValue = "IBMPSG_SystemUpdateElement";
        /// <summary>
        /// These are compared in switch statements, which match strings exactly and
        /// case-sensitively, so "Name" and "name" are different keys.
        /// </summary>
        private const string NameValue = "Name";
        private const string IdentifyingNumberValue = "IdentifyingNumber";
        private const string VersionValue = "Version";
        private const string ApplicableMachineTypesValue = "applicableMachineTypes";
        private const string ApplicableOperatingSystemsValue = "applicableOperatingSystems";
        private const string BuildNumberValue = "buildNumber";
        private const string DescriptionValue = "description";
        private const string IdentificationCodeValue = "identificationCode";
        private const string OrderedMachineTypeListValue = "orderedMachineTypeList";
        private const string OrderedOSListValue = "orderedOSList";
        private const string OrderedOSArchitectureListValue = "orderedOSArchitectureList";
        private const string ReleaseDateValue = "releaseDate";

        ///<summary>
		///This method parsed information from mate data file
		///</summary>
		/// <param name="xmlName"> Mate data file name </param>
        public static MateData ParseMateDataFromXML(string xmlName)
        {
            // Returned with default fields when the file is missing or the document has neither
            // request shape.
            MateData mate_data = new MateData();
            // MULTIREQ is tested first, so it decides the path whenever it is present.
            const string xp = @"//MESSAGE/MULTIREQ";
			if(System.IO.File.Exists(xmlName))
			{
				System.Xml.XmlReaderSettings xSettings = new System.Xml.XmlReaderSettings();
				xSettings.XmlResolver = null;
				xSettings.ValidationType = System.Xml.ValidationType.None;

				// The settings allow a DTD in the file; with XmlResolver null, no external
				// resource is fetched while reading, and entities may not expand beyond the limit.
				xSettings.ProhibitDtd = false;
				// This is 1024 * 1024 = 1,048,576 characters; a document whose entity expansion
				// passes it makes the reader throw, and that exception leaves this method.
				xSettings.MaxCharactersFromEntities = 1024 * 1024;
				System.Xml.XmlReader reader = System.Xml.XmlReader.Create(xmlName, xSettings);
				// XPathDocument reads the whole input into memory, so the reader can be closed
				// right after it is built.
				System.Xml.XPath.XPathDocument xPathDocument = new System.Xml.XPath.XPathDocument(reader);
				reader.Close();
				System.Xml.XPath.XPathNavigator navigator=xPathDocument.CreateNavigator();
                System.Xml.XPath.XPathNavigator multiUpdaterRequest = navigator.SelectSingleNode(xp);
                if (multiUpdaterRequest != null)
                {
                    // The document-level navigator is passed, not the matched node, because the
                    // callee runs its own absolute XPath.
                    mate_data = GetMateDataInfoOfUXSP(navigator);
                }
				else
				{
					System.Xml.XPath.XPathNavigator simpleUpdaterRequest = navigator.SelectSingleNode(@"//MESSAGE/SIMPLEREQ");
					if(simpleUpdaterRequest != null)
					{
                        mate_data = GetMateDataInfoOfIndividual(navigator);
                    }
                }
            }
            return mate_data;
        }

        /// <summary>
        /// Uses only the first INSTANCE with CLASSNAME IBMPSG_SystemUpdateProduct in document
        /// order, and reads only Name and Version; with no such instance, or one without children,
        /// the MateData keeps its defaults.
        /// </summary>
        private static MateData GetMateDataInfoOfUXSP(System.Xml.XPath.XPathNavigator navigator)
        {
            MateData mate_data = new MateData();
            System.Xml.XPath.XPathNavigator updaterCall = navigator.SelectSingleNode("//MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='" + IBMPSG_SystemUpdateProductValue + "']");
            // MoveToFirstChild moves this same navigator onto the first child, and MoveToNext then
            // steps it through the siblings until it returns false.
            if (updaterCall != null && updaterCall.MoveToFirstChild())
            {
                do
                {
                    // GetAttribute returns an empty string, not null, when the attribute is
                    // absent, so such children fall through to default.
                    string att = updaterCall.GetAttribute(NAMEAtt, string.Empty);
                    if (att != null)
                    {
                        switch (att)
                        {
                            // The loop never stops early, so if a NAME repeats, the later child
                            // overwrites the earlier one.
                            case NameValue:
                                // OriginalName keeps the child's raw inner markup, tags included,
                                // while Name gets only the text of its VALUE child.
                                mate_data.OriginalName = updaterCall.InnerXml;
                                mate_data.Name = GetValueProperty(updaterCall);
                                break;
                            case VersionValue:
                                mate_data.OriginalVersion = updaterCall.InnerXml;
                                mate_data.Version = GetValueProperty(updaterCall);
                                break;
                            default:
                                break;
                        }
                    }
                } while (updaterCall.MoveToNext());
            }            
            return mate_data;
        }

        //For Bmc install, it's version format is wrong.
        //This method joins the numeric parts of the version string with dots;
        //a single number gets ".0" appended, a string without digits gives "1.0".
        private static string HandleAbnormalVersionString(string version)
        {
            // Null or empty input returns "" here, not "1.0".
            string result = "";
            if (!string.IsNullOrEmpty(version))
            {
                // Every run of digits is one match; for example, "v1.2-03" gives 1, 2 and 03,
                // which are joined to "1.2.03", and "build7" gives "7.0".
                System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"\d+");
                System.Text.RegularExpressions.MatchCollection ms = r.Matches(version);
                if (ms.Count > 0)
                {
                    if (ms.Count == 1)
                    {
                        result = ms[0].Value + ".0";
                    }
                    else
                    {
                        for (int i = 0; i < ms.Count; i++)
                        {
                            result += ms[i].Value + ".";
                        }

                        // Drops the dot added after the last match.
                        result = result.TrimEnd('.');
                    }
                }
                else
                {
                    result = "1.0";
                }
            }
            return result;
        }

        /// <summary>
        /// Reads Name, Version and releaseDate from the first IBMPSG_SystemUpdateElement INSTANCE
        /// under a top-level SIMPLEREQ, then reshapes Version. A suffix from the raw version markup
        /// is added for two driver names, and a prefix is removed for QLogic.
        /// </summary>
        private static MateData GetMateDataInfoOfIndividual(System.Xml.XPath.XPathNavigator navigator)
        {
            MateData mate_data = new MateData();
            // Raw inner markup of the Version child, used after the loop for the suffix step; it
            // stays "" when no Version child is seen.
            string old_version = "";
            // Counts dots in Version; it is reset before its second use after the loop.
            int count = 0;
			int start_index = -1;
			int end_index = -1;
            System.Xml.XPath.XPathNavigator individualUpdate = navigator.SelectSingleNode("//MESSAGE/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='" + IBMPSG_SystemUpdateElementValue + "']");
            if (individualUpdate != null && individualUpdate.MoveToFirstChild())
            {
                do
                {
                    string att = individualUpdate.GetAttribute(NAMEAtt, string.Empty);
                    if (att != null)
                    {
                        switch (att)
                        {
                            case NameValue:
                                mate_data.OriginalName = individualUpdate.InnerXml;
                                mate_data.Name = GetValueProperty(individualUpdate);
                                break;
                            case VersionValue:
                                mate_data.OriginalVersion = individualUpdate.InnerXml;
                                old_version = mate_data.OriginalVersion;
                                mate_data.Version = GetValueProperty(individualUpdate);
                                // Only text with at least two spaces is reshaped, keeping what
                                // lies between the first and last space: "abc 1.02-5 xyz" gives
                                // first 3, last 10, so Substring(4, 6) = "1.02-5". With fewer
                                // spaces, Version stays the raw VALUE text.
                                start_index = mate_data.Version.IndexOf(' ');
                                end_index = mate_data.Version.LastIndexOf(' ');
                                if (end_index > start_index)
                                {
                                    start_index++;
                                    mate_data.Version = mate_data.Version.Substring(start_index, end_index - start_index);
                                    // OriginalVersion now holds this trimmed middle part, which is
                                    // what the fallback in the catch works on.
                                    mate_data.OriginalVersion = mate_data.Version;
                                    try
                                    {
                                        start_index = mate_data.Version.IndexOf('-');
                                        end_index = mate_data.Version.LastIndexOf('-');
                                        // With two or more dashes, everything from the last dash
                                        // on is cut: "1.02-5-b" becomes "1.02-5"; start_index
                                        // still marks the first dash.
                                        if (start_index != end_index)
                                        {
                                            mate_data.Version = mate_data.Version.Substring(0, end_index);
                                        }
                                        if (start_index != -1)
                                        {
                                            for (int i = 0; i < mate_data.Version.Length; i++)
                                            {
                                                char ch = mate_data.Version[i];
                                                if (ch.Equals('.'))
                                                    count++;
                                            }
                                            if (count < 3)
                                                mate_data.Version = mate_data.Version.Replace('-', '.');
                                            else
                                                mate_data.Version = mate_data.Version.Substring(0, start_index);
                                        }
                                        // Strips leading letters, as in "v1.2" to "1.2"; an empty
                                        // or all-letter version runs past its end here and throws,
                                        // which the catch below handles.
                                        while (Char.IsLetter(mate_data.Version[0]))
                                        {
                                            mate_data.Version = mate_data.Version.Substring(1);
                                        }
                                    }
                                    catch
                                    {
                                        // Any exception in the block replaces Version with the
                                        // digit-join of the trimmed text; for example, "abc" has
                                        // no digits and becomes "1.0".
                                        mate_data.Version = HandleAbnormalVersionString(mate_data.OriginalVersion);
                                    }
                                }
                                break;
                            case ReleaseDateValue:
                                string release_date = GetValueProperty(individualUpdate);
                                // The value must start with eight digits in year, month, day
                                // order; shorter text, non-digits or an invalid date throw outside
                                // any try, and the exception leaves this method.
                                string year = release_date.Substring(0, 4);
                                string month = release_date.Substring(4, 2);
                                string day = release_date.Substring(6, 2);
                                mate_data.ReleaseTime = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
                                break;
                            default:
                                break;
                        }
                    }
                } while (individualUpdate.MoveToNext());
				// Applies only when Name contains one of the two driver names and a Version child
				// was seen.
				if((mate_data.Name.Contains("OSA IPMI Driver") && old_version != "") || (mate_data.Name.Contains("IBM Baseboard Management Controller") && old_version != ""))
				{

					start_index = old_version.IndexOf('[');
					if(start_index != -1)
					{
						end_index = old_version.IndexOf('-',start_index);
						if(end_index != -1)
						{
							// Takes the text between the first '[' and the next '-' and keeps its
							// last three characters: "[ab1234-x" gives "ab1234", then "234".
							// Without '[' or a later '-', the whole raw markup is kept as the
							// suffix.
							old_version = old_version.Substring(start_index+1,end_index-(start_index+1));
							if(old_version.Length > 3)
								old_version = old_version.Substring(old_version.Length-3,3);
						}
					}
					count = 0;
					for(int i = 0; i < mate_data.Version.Length; i++)
					{
						if(mate_data.Version[i].Equals('.'))
							count++;
					}
					if(count >= 3)
					{
						mate_data.Version = mate_data.Version + old_version;
						end_index = mate_data.Version.LastIndexOf('.');
						string temp=mate_data.Version.Substring(end_index+1);
						if(temp.Length >= 5)
						{
							mate_data.Version = mate_data.Version.Substring(0,mate_data.Version.Length - temp.Length + 5);
						}
					}
					else
						mate_data.Version = mate_data.Version + "." + old_version;
				}

                // For QLogic, remove the prefix up to and including the first '_' from Version.
                if (mate_data.Name.Contains("QLogic"))
                {
                    // For example, "abc_1.2" becomes "1.2"; a version without '_' is left
                    // unchanged.
                    start_index = mate_data.Version.IndexOf('_');
                    if (start_index != -1)
                    {
                        mate_data.Version = mate_data.Version.Substring(start_index + 1);
                    }
                }
            }
            return mate_data;
        }

        /// <summary>
        /// Returns the text of the first VALUE child of the current node and leaves the navigator
        /// on that same node, so the caller's MoveToNext loop continues correctly. Without a VALUE
        /// child, the navigator does not move and the whole node's text is returned.
        /// </summary>
        private static string GetValueProperty(System.Xml.XPath.XPathNavigator navigator)
        {
            string result = string.Empty;
            bool on_value = navigator.MoveToChild(VALUENode, string.Empty);
            result = navigator.Value;
            // Moving back only after a successful move keeps the position unchanged in both cases.
            if (on_value)
                navigator.MoveToParent();
            return result;
        }
    }
}
