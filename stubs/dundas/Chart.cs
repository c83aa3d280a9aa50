// Stand-in for the Dundas chart web control (Dundas.Charting.WebControl), a commercial renderer:
// only the members the program calls. Titles, series and legends are declared in the markup; it
// draws the title and each point (label, value and a bar) as plain HTML.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Dundas.Charting.WebControl
{
    public enum LegendStyle { Column, Row, Table }

    public class Title { public string Text { get; set; } = ""; }

    public class Legend { public LegendStyle LegendStyle { get; set; } }

    public class DataPoint
    {
        public string XValue = "";
        public double YValue;
        public string LegendText { get; set; } = "";
    }

    public class DataPointCollection : List<DataPoint>
    {
        public void AddXY(object x, double y) { Add(new DataPoint { XValue = Convert.ToString(x), YValue = y }); }
    }

    public class Series
    {
        public string Name { get; set; } = "";
        public DataPointCollection Points { get; } = new DataPointCollection();
    }

    [ParseChildren(true)]
    public class Chart : System.Web.UI.WebControls.WebControl
    {
        [PersistenceMode(PersistenceMode.InnerProperty)] public List<Title> Titles { get; } = new List<Title>();
        [PersistenceMode(PersistenceMode.InnerProperty)] public List<Series> Series { get; } = new List<Series>();
        [PersistenceMode(PersistenceMode.InnerProperty)] public List<Legend> Legends { get; } = new List<Legend>();

        public Chart() : base(HtmlTextWriterTag.Div) { }

        /// <summary>
        /// Legends and each series' Name are kept but never drawn in this stub, while Dundas draws
        /// the legends declared in the markup.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter w)
        {
            foreach (Title t in Titles) w.Write("<div class='chart-title'><b>" + HttpUtility.HtmlEncode(t.Text) + "</b></div>");
            foreach (Series s in Series)
            {
                double max = 0;
                foreach (DataPoint p in s.Points) max = Math.Max(max, p.YValue);
                w.Write("<table class='chart'>");
                foreach (DataPoint p in s.Points)
                {
                    int width = max > 0 ? (int)(200 * p.YValue / max) : 0;
                    string label = p.LegendText != "" ? p.LegendText : p.XValue;
                    w.Write("<tr><td>" + HttpUtility.HtmlEncode(label) + "</td><td>" + p.YValue + "</td><td><div style='background:#4a7ebb;height:12px;width:" + width + "px'></div></td></tr>");
                }
                w.Write("</table>");
            }
        }
    }
}
