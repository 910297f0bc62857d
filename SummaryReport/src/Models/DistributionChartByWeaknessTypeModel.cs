/*
 * Chart entry for one category: its caption, colour and count.
 */
namespace SummaryReport.Models
{
    public class DistributionChartByWeaknessTypeModel
    {
        public string Caption { get; set; }
        public string Color { get; set; }
        public int Value { get; set; }
    }
}
