using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RiskPredictionModel.Common.Models
{
    [Table("DataSets")]
    public class DataSetItem
    {
        [Key]
        public int Key { get; set; }

        public string DataSetName { get; set; }

        public string Name { get; set; }

        public int I { get; set; }

        public double P { get; set; }
    }
}
