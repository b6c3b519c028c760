using System;
using System.Xml;

namespace StopWatch
{
    /// <summary>
    /// This class Saves/Restores the StopWatch times to/from an Xml file using the StopWatchState container class 
    /// </summary>
    class SaveRestore
    {
        public SaveRestore()
        {

        }
        /// <summary>
        /// Saves the StopWatch times to a file.
        /// </summary>
        /// <param name="sws">StopWatchState object containing current times</param>
        /// <param name="file">Full path to file</param>
        public static void Save(StopWatchState sws, string file)
        {
            XmlDocument xmldoc = new XmlDocument();
            // Restore reads the children of this root by position, not by name, so the root name
            // is never checked when loading.
            XmlNode parentNode = xmldoc.CreateNode(XmlNodeType.Element, "kaldma", "");
            XmlNode maintime = xmldoc.CreateNode(XmlNodeType.Element, "microseconds", "");
            maintime.InnerText = sws.microseconds.ToString();
            XmlNode latestsplittime = xmldoc.CreateNode(XmlNodeType.Element, "latestsplit", "");
            latestsplittime.InnerText = sws.latestsplit.ToString();
            XmlNode splittimes = xmldoc.CreateNode(XmlNodeType.Element, "split", "");
            for (int i = 0; i < sws.splitTimes.Count; i++) //save split times
            {
                XmlNode aNode = xmldoc.CreateNode(XmlNodeType.Element, "time", "");
                // Each split is stored as total milliseconds, and Restore rebuilds it to the
                // tick; for example, a split of 1.5 seconds is written as "1500".
                aNode.InnerText = ((TimeSpan)sws.splitTimes[i]).TotalMilliseconds.ToString();
                splittimes.AppendChild(aNode);
            }
            // This order must match the indexes used in Restore: 0 is the main time, 1 is the
            // latest split and 2 is the split list.
            parentNode.AppendChild(maintime);
            parentNode.AppendChild(latestsplittime);
            parentNode.AppendChild(splittimes);
            xmldoc.AppendChild(parentNode);
            xmldoc.Save(file);
        }

        /// <summary>
        /// Restores the StopWatch times from a file.
        /// </summary>
        /// <param name="file">Full path to file</param>
        public static StopWatchState Restore(string file)
        {
            StopWatchState sws = new StopWatchState();
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(file);
            // Children are taken by index, so a file whose elements are reordered or missing loads
            // wrong values or throws.
            sws.microseconds = double.Parse(xmldoc.DocumentElement.ChildNodes[0].InnerText);
            sws.latestsplit = double.Parse(xmldoc.DocumentElement.ChildNodes[1].InnerText);
            // An empty split element adds no times and leaves splitTimes empty.
            for (int i = 0; i < xmldoc.DocumentElement.ChildNodes[2].ChildNodes.Count; i++)
            {
                TimeSpan ts = TimeSpan.FromTicks((long)Math.Round(double.Parse(xmldoc.DocumentElement.ChildNodes[2].ChildNodes[i].InnerText) * TimeSpan.TicksPerMillisecond));
                sws.splitTimes.Add(ts);
            }
            return sws;
        }
    }
}
