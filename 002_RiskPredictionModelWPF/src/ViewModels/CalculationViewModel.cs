/*
 * Runs a risk calculation twice when created, once on the full input variables and once on a
 * baseline carrying only the age, and turns both result sets into display strings, chart series,
 * per-age tables and a plain-text report. Both calculations finish before any property is read,
 * and the constructor then signals bindings to refresh. The chart points for each series are built
 * on the first read and reused after that. The report text feeds both the clipboard copy and the
 * text file save.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Caliburn.Micro;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;
using Microsoft.Win32;
using RiskPredictionModel.Common;
using RiskPredictionModel.Common.Models;
using RiskPredictionModel.WPF.Models;

namespace RiskPredictionModel.WPF.ViewModels
{
    public class CalculationViewModel : Screen
    {
        private readonly ILog _log;
        /// <summary>
        /// Filled from the full input variables; it becomes an empty set if that calculation
        /// throws.
        /// </summary>
        private readonly ResultSet _resultSet;
        /// <summary>
        /// Filled from a calculation given only the input age; it supplies the comparison line, the
        /// axis labels and the average columns.
        /// </summary>
        private readonly ResultSet _averageResultSet;
        /// <summary>
        /// Kept only so the report can echo the inputs back.
        /// </summary>
        private Variables _variables;

        /// <summary>
        /// Point cache for the calculated line, filled on the first read of CalculatedRisk.
        /// </summary>
        private ChartValues<ObservablePoint> _calculatedRisk;
        private ChartValues<ObservablePoint> _averageRisk;

        public CalculationViewModel(IEventAggregator events, Variables variables)
        {
            _log = LogManager.GetLog(typeof(CalculationViewModel));

            if (variables == null)
            {
                return;
            }

            _variables = variables;

            DisplayName = "Risk Prediction Model";

            // A single calculator instance serves both calls below.
            var calculateRisk = new CalculateRisk();

            // These two published messages bracket the calculations, so subscribers can tell when
            // the work starts and ends.
            events.PublishOnUIThread("Calculating");

            // Each calculation is caught separately so a failure in one still lets the other
            // result set be built; a failed one leaves an empty set, which shows "N/A" and no rows.
            try
            {
                // Only Age is copied into the fresh Variables, so every other input keeps its
                // default; the second argument is true here and false for the full calculation.
                _averageResultSet = calculateRisk.Calculate(new Variables
                {
                    Age = variables.Age
                }, true);
            }
            catch (Exception e)
            {
                _log.Warn("Average Calculation");
                _log.Error(e);
                _averageResultSet = new ResultSet();
            }

            try
            {
                _resultSet = calculateRisk.Calculate(variables, false);
            }
            catch (Exception e)
            {
                _log.Warn("Variable Calculation");
                _log.Error(e);
                _resultSet = new ResultSet();
            }

            events.PublishOnUIThread("Calculated");

            // These notifications are raised only after both result sets are assigned, so bound
            // getters never see a set that is still missing.
            NotifyOfPropertyChange(() => CalculatedRisk);
            NotifyOfPropertyChange(() => RiskCollection);
            NotifyOfPropertyChange(() => AverageRisk);
            NotifyOfPropertyChange(() => FiveYearRisk);
            NotifyOfPropertyChange(() => TenYearRisk);
            NotifyOfPropertyChange(() => LifeTimeRisk);
            NotifyOfPropertyChange(() => AvgFiveYearRisk);
            NotifyOfPropertyChange(() => AvgTenYearRisk);
            NotifyOfPropertyChange(() => AvgLifeTimeRisk);
        }

        public string FiveYearRisk
        {
            // Any value not above zero shows "N/A", including a real zero, so an empty result set
            // reads as "N/A". P3 uses the current culture, so 0.01234 becomes about "1.234 %".
            get { return _resultSet.FiveYearAbsoluteRisk > 0 ? _resultSet.FiveYearAbsoluteRisk.ToString("P3") : "N/A"; }
        }

        public string TenYearRisk
        {
            get { return _resultSet.TenYearAbsoluteRisk > 0 ? _resultSet.TenYearAbsoluteRisk.ToString("P3") : "N/A"; }
        }

        public string LifeTimeRisk
        {
            get { return _resultSet.LifetimeAbsoluteRisk > 0 ? _resultSet.LifetimeAbsoluteRisk.ToString("P3") : "N/A"; }
        }

        public string AvgFiveYearRisk
        {
            get { return _averageResultSet.FiveYearAbsoluteRisk > 0 ? _averageResultSet.FiveYearAbsoluteRisk.ToString("P3") : "N/A"; }
        }

        public string AvgTenYearRisk
        {
            get { return _averageResultSet.TenYearAbsoluteRisk > 0 ? _averageResultSet.TenYearAbsoluteRisk.ToString("P3") : "N/A"; }
        }

        public string AvgLifeTimeRisk
        {
            get { return _averageResultSet.LifetimeAbsoluteRisk > 0 ? _averageResultSet.LifetimeAbsoluteRisk.ToString("P3") : "N/A"; }
        }

        /// <summary>
        /// Each read builds a new collection and new LineSeries objects, but they wrap the same
        /// cached point lists.
        /// </summary>
        public SeriesCollection RiskCollection
        {
            get
            {
                var series = new SeriesCollection();
                series.Add(CalculatedRisk);
                series.Add(AverageRisk);
                return series;
            }
        }

        public LineSeries CalculatedRisk
        {
            get
            {
                // An empty cache counts as unbuilt, so a result set with no items rebuilds its
                // empty list on every read.
                if (_calculatedRisk != null && _calculatedRisk.Count > 0)
                {
                    return new LineSeries
                    {
                        Values = _calculatedRisk,
                        Title = "Calculated Risk"
                    };
                }

                // Points are sorted by age so the line runs left to right. The Y value is
                // ImputedRisk, not the headline absolute risks.
                var riskOrderedByAge = _resultSet.ResultItems.OrderBy(x => x.Age);

                _calculatedRisk = new ChartValues<ObservablePoint>();

                foreach (var risk in riskOrderedByAge)
                {
                    _calculatedRisk.Add(new ObservablePoint(risk.Age, risk.ImputedRisk));
                }

                return new LineSeries
                {
                    Values = _calculatedRisk,
                    Title = "Calculated Risk"
                };
            }
        }

        public LineSeries AverageRisk
        {
            get
            {
                if (_averageRisk != null && _averageRisk.Count > 0)
                {
                    return new LineSeries
                    {
                        Values = _averageRisk,
                        Title = "Average Risk"
                    };
                }

                var riskOrderedByAge = _averageResultSet.ResultItems.OrderBy(x => x.Age);

                _averageRisk = new ChartValues<ObservablePoint>();

                foreach (var risk in riskOrderedByAge)
                {
                    _averageRisk.Add(new ObservablePoint(risk.Age, risk.ImputedRisk));
                }

                return new LineSeries
                {
                    Values = _averageRisk,
                    Title = "Average Risk"
                };
            }
        }

        /// <summary>
        /// The labels come from the average set, not the calculated one, so the two stay aligned
        /// only when both sets hold the same ages.
        /// </summary>
        public List<string> Labels
        {
            get { return _averageResultSet.ResultItems.OrderBy(x => x.Age).Select(x => x.Age.ToString()).ToList(); }
        }

        public Func<double, string> YFormatter
        {
            // This uses the invariant culture, unlike the text properties above, so 0.05 always
            // renders as "5.000 %".
            get { return value => value.ToString("P3", CultureInfo.InvariantCulture); }
        }

        public Func<double, string> XFormatter
        {
            // With "####", 45.0 renders as "45", 45.6 rounds to "46", and zero renders as an empty
            // string.
            get { return value => value.ToString("####", CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The list is rebuilt on every read, and each row looks up its age in the average set by a
        /// linear search.
        /// </summary>
        public List<CalculatedViewResultBoxModel> RiskBox
        {
            get
            {
                var riskOrderedByAge = _resultSet.ResultItems.OrderBy(x => x.Age);

                var risks = riskOrderedByAge.Select(calculatedRisk => new CalculatedViewResultBoxModel
                {
                    Age = calculatedRisk.Age,
                    CalculatedRisk = calculatedRisk.ImputedRisk
                }).ToList();

                foreach (var risk in risks)
                {
                    // An age that the average set lacks, as when its calculation failed, gives 0.
                    risk.AverageRisk = _averageResultSet.ResultItems.FirstOrDefault(x => x.Age == risk.Age)?.ImputedRisk ?? 0;
                }

                return risks;
            }
        }

        /// <summary>
        /// The average items are returned in age order as they stand, with no wrapping model.
        /// </summary>
        public List<RiskResultItem> AverageBox
        {
            get
            {
                var riskOrderedByAge = _averageResultSet.ResultItems.OrderBy(x => x.Age);

                return riskOrderedByAge.ToList();
            }
        }

        public void CopyToClipboard()
        {
            Clipboard.SetText(GetResultText());
        }

        public void SaveToTextFile()
        {
            var saveFileDialog = new SaveFileDialog
            {
                FileName = "RiskPredictionModel",
                DefaultExt = ".txt",
                Filter = "Text documents (.txt)|*.txt"
            };

            // ShowDialog returns a nullable bool, so comparing to true treats both cancel (false)
            // and null as no save.
            var result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                // WriteAllText replaces any existing file at the chosen path, and exceptions are
                // not caught here.
                File.WriteAllText(saveFileDialog.FileName, GetResultText());
            }
        }

        /// <summary>
        /// The report has three parts: the input echo, the headline risks for both sets, then one
        /// line per age. Those age lines come from RiskBox, so they follow the calculated set's
        /// ages and show 0 where the average set has no matching age.
        /// </summary>
        private string GetResultText()
        {
            var result = new StringBuilder();

            result.AppendLine($"Age: {_variables.Age}");
            result.AppendLine($"Age Menarche: {_variables.Menarche}");
            result.AppendLine($"BBD: {GetStringValue(_variables.BBD)}");
            result.AppendLine($"FH BC: {GetStringValue(_variables.FH_BC)}");
            result.AppendLine($"Alcohol: {GetStringValue(_variables.Alcohol)}");
            result.AppendLine($"Number of Births: {_variables.BirthNumber}");
            result.AppendLine($"Months Breastfeed: {_variables.Breastfeed}");
            result.AppendLine($"Height: {_variables.Height}");
            result.AppendLine($"Weight: {_variables.Weight}");
            result.AppendLine($"Calculated BMI: {_variables.BMI}");
            result.AppendLine();
            result.AppendLine("---------------------------------------------------------");
            result.AppendLine();
            result.AppendLine($"5 Year Risk: {FiveYearRisk} 10 Year Risk: {TenYearRisk} LifeTime Risk: {LifeTimeRisk}");
            result.AppendLine($"Avg 5 Year Risk: {AvgFiveYearRisk} Avg 10 Year Risk: {AvgTenYearRisk} Avg LifeTime Risk: {AvgLifeTimeRisk}");
            result.AppendLine();
            result.AppendLine("---------------------------------------------------------");
            result.AppendLine();

            foreach (var risk in RiskBox)
            {
                // The P3 formats here use the current culture, the same as the headline
                // properties.
                result.AppendLine($"Age: {risk.Age} Age Risk: {risk.CalculatedRisk:P3} Average Risk: {risk.AverageRisk:P3}");
            }

            return result.ToString();
        }

        /// <summary>
        /// Three-way mapping for optional flags: null gives "Unknown", 0 gives "No", and any other
        /// value, negative included, gives "Yes".
        /// </summary>
        private string GetStringValue(int? value)
        {
            if (!value.HasValue)
            {
                return "Unknown";
            }

            return value.Value != 0 ? "Yes" : "No";
        }
    }
}
