/*
 * Row of the MissingDataLookup table, keyed by Key, pairing an Id with the names Var and VarP, a
 * Type and an integer Value.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RiskPredictionModel.Common.Models
{
    [Table("MissingDataLookup")]
    public class MissingDataLookup
    {
        [Key]
        public int Key { get; set; }
        public int Id { get; set; }
        public string Var { get; set; }
        public string VarP { get; set; }
        public int Type { get; set; }
        public int Value { get; set; }
    }
}
