// Stand-in for the Windows help pane COM server (HelpPane.HxHelpPane) that the "help" and
// "helpSearch" actions (002) call. There is no help pane here: it knows no topic, so DisplayTask
// answers as for an unknown topic (ArgumentException), and DisplaySearchResults records the search
// in the trace output.
using System;
using System.Diagnostics;

namespace HelpPane
{
    public interface HxHelpPane
    {
        void DisplayTask(string bstrTaskURI);
        void DisplaySearchResults(string bstrSearchQuery);
    }

    public class HxHelpPaneClass : HxHelpPane
    {
        public void DisplayTask(string bstrTaskURI)
        {
            throw new ArgumentException("No help topic " + bstrTaskURI + " here: the help pane is a stand-in.", "bstrTaskURI");
        }

        public void DisplaySearchResults(string bstrSearchQuery)
        {
            Trace.WriteLine("Help pane stand-in: search for " + bstrSearchQuery);
        }
    }
}
