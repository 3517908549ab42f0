/*
 * Computes a year-by-year projected risk curve for one person from a linear predictor built from
 * their answers and a named set of beta coefficients. Calculate picks the beta set. It then either
 * runs CalculateRiskRate once or, when answers are missing, runs it once per imputation row from
 * the repository and merges and averages the curves. CalculateRiskRate scales the h1 rate table by
 * exp(lp1) and walks one-year age bands from the current age to the projection age, accumulating
 * risk. The h1 and h2 rate tables are loaded on first use and cached on the instance, and the
 * repository is owned by the instance and disposed with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RiskPredictionModel.Common.Data;
using RiskPredictionModel.Common.Models;

namespace RiskPredictionModel.Common
{
    public class CalculateRisk : IDisposable
    {
        #region constants

        /// <summary>
        /// Projection age used whenever Variables.ProjectionAge is 0.
        /// </summary>
        private const double ProjectionYear = 80.0;
        #endregion

        #region private properties

        /// <summary>
        /// Owned by this instance and released in Dispose(bool); every beta, missing-data and rate
        /// lookup goes through it.
        /// </summary>
        private readonly Repository _repo = new Repository();
        /// <summary>
        /// h2 rate rows, loaded on the first GetH2ForCurrentAge call and reused by later
        /// calculations on this instance.
        /// </summary>
        private List<RiskRate> _h2RiskRates;
        /// <summary>
        /// h1 rate rows, cached the same way by GetH1ForCurrentAge.
        /// </summary>
        private List<RiskRate> _h1RiskRates;
        #endregion

        #region public method

        /// <summary>
        /// This method is for calculating risk rates for age selected by user
        /// </summary>
        /// <param name="variables"></param>
        /// <returns></returns>
        public ResultSet Calculate(Variables variables, bool calculateAverage = false)
        {
            // CalculateRiskRate returns its own new ResultSet without assigning Variables, so only
            // the imputation path returns this object.
            var result = new ResultSet { Variables = variables };

            if (calculateAverage)
            {
                // Writes the set name onto the caller's Variables object, so the change is still
                // visible after the call returns.
                variables.BetaDateSetName = "Average";
                var beta = _repo.GetBetaBySet(variables.BetaDateSetName);
                // With calculateAverage true, CalculateRiskRate keeps riskRatio at 1, so the curve
                // comes straight from the h1 and h2 tables.
                result = CalculateRiskRate(variables, beta, calculateAverage);
            }
            else
            {
                // Flag code of which answers are null, or 0 if none are; see HasMissingData.
                var missingDataType = HasMissingData(variables);

                // Falls back to the set named "Default" when no set name is given.
                var currentBetaDataSet = _repo.GetBetaBySet(string.IsNullOrEmpty(variables.BetaDateSetName) ? "Default" : variables.BetaDateSetName);

                // Have missing data
                if (missingDataType > 0)
                {
                    // Each row is one imputation for this missing-data pattern. If no rows come
                    // back, result stays empty and the averaging loop below never runs, so the
                    // zero count is never divided by.
                    var missingOption = _repo.GetMissingDataByType(missingDataType).ToList();

                    var missingDataCount = 0;

                    foreach (var missingData in missingOption)
                    {
                        // Counts the rows so the summed curves can be averaged afterwards.
                        missingDataCount++;

                        // Step1: Impute the missing data.
                        var newVariables = new Variables
                        {
                            Age = variables.Age,
                            ProjectionAge = variables.ProjectionAge,
                            Alcohol = variables.Alcohol ?? missingData.AlcoholI,
                            BBD = variables.BBD ?? missingData.BBDI,
                            BirthNumber = variables.BirthNumber ?? missingData.BirthNumberI,
                            Breastfeed = variables.Breastfeed ?? missingData.BreastfeedP,
                            FH_BC = variables.FH_BC ?? missingData.FHBCI,
                            Menarche = variables.Menarche ?? missingData.MenarcheP,
                            MissingBmi = variables.BMIP ?? missingData.BMII,
                            Height = variables.Height,
                            Weight = variables.Weight
                        };

                        // Step2: Run the calculation using the imputed data set.
                        var tempResult = CalculateRiskRate(newVariables, currentBetaDataSet);

                        // Step3: Combine the running results.
                        foreach (var missingResultItem in tempResult.ResultItems)
                        {
                            // Age and ProjectionAge are copied unchanged into every imputation, so
                            // all runs produce the same ages. After the first row, every later row
                            // therefore lands in the else branch.
                            var resultItem = result.ResultItems.FirstOrDefault(x => x.Age == missingResultItem.Age);
                            if (resultItem == null)
                            {
                                // Replaces the ImputedRisk that CalculateRiskRate set to the
                                // running sum with that sum weighted by the row's Combine value,
                                // where null counts as 1.
                                missingResultItem.ImputedRisk = missingResultItem.AgeRisk * (missingData.Combine ?? 1);
                                result.ResultItems.Add(missingResultItem);
                            }
                            else
                            {
                                // AgeCumlitiveRisk, AgeRisk and PiValue are summed here and
                                // divided by the row count below. ImputedRisk is summed with
                                // weights and never divided, so it ends as a Combine-weighted
                                // total rather than a mean.
                                resultItem.AgeCumlitiveRisk += missingResultItem.AgeCumlitiveRisk;
                                resultItem.AgeRisk += missingResultItem.AgeRisk;
                                resultItem.PiValue += missingResultItem.PiValue;
                                resultItem.ImputedRisk += missingResultItem.AgeRisk * (missingData.Combine ?? 1);
                            }
                        }
                    }

                    // Average the results in the list.
                    foreach (var resultItem in result.ResultItems)
                    {
                        // Example: three rows with AgeRisk 0.01, 0.02 and 0.03 at one age give
                        // 0.06 / 3 = 0.02.
                        resultItem.AgeCumlitiveRisk = resultItem.AgeCumlitiveRisk / missingDataCount;
                        resultItem.AgeRisk = resultItem.AgeRisk / missingDataCount;
                        resultItem.PiValue = resultItem.PiValue / missingDataCount;
                    }
                }
                else
                {
                    // No missing answers, so there is a single run with the caller's own values.
                    result = CalculateRiskRate(variables, currentBetaDataSet);
                }
            }

            return result;
        }
        #endregion
        #region private methods
        /// <summary>
        /// Builds one result item per one-year age band. Each band's p is the h1 share of the
        /// band's combined hazard lambda, times exp(-cumulativeRisk) for the hazard accumulated in
        /// earlier bands, times 1 - exp(-lambda * band length).
        /// </summary>
        private ResultSet CalculateRiskRate(Variables variables, BetaVariables betaSet, bool calculateAverage = false)
        {
            var sum = 0.0;
            var cumulativeRisk = 0.0;
            var projectedAge = 0.0;

            // A ProjectionAge of 0 means the default projection age of 80.
            var projection = variables.ProjectionAge == 0 ? ProjectionYear : variables.ProjectionAge;
            // Number of bands: for Age 45.3 and projection 80, ceil(80) - floor(45.3) = 35. If the
            // projection does not exceed floor(Age), interval is 0 or less, the loop never runs
            // and the result is empty.
            var interval = (int)Math.Ceiling(projection) - (int)Math.Floor(variables.Age);

            // Stays 1 on the average path, which leaves the h1 rates unscaled.
            var riskRatio = 1.0;
            if (!calculateAverage)
            {
                // exp(lp1) is divided by the h1 rate at the current age band. This makes h1 times
                // riskRatio equal exp(lp1) in the starting band.
                riskRatio = Math.Exp(calculateAverage ? 1 : GetLp1Value(variables, betaSet)) / GetH1ForCurrentAge((int)Math.Floor(variables.Age));
            }

            var result = new ResultSet();

            // Band lengths for Age 45.3 and projection 50.5: interval is 6, band 1 gets 0.7, bands
            // 2 to 5 get 1 each and band 6 gets 0.5, totalling 5.2 = 50.5 - 45.3.
            for (var i = 1; i <= interval; i++)
            {
                if (interval > 1 && i > 1 && i < interval)
                {
                    projectedAge = 1.0;                                               // Age last birthday age
                }
                else if (interval > 1 && i == 1)
                {
                    projectedAge = 1.0 - (variables.Age - Math.Floor(variables.Age));   // pro_age_1          years between next birthday and actual age
                }
                else if (interval > 1 && i == interval)
                {
                    if ((projection % 1) == 0)                                          // pro_age_2          Projection age (if whole number then it is last birthday)
                    {
                        // A whole projection age gives a full final band. For Age 45.3 and
                        // projection 80 the bands are 0.7 + 33 + 1 = 34.7 years.
                        projectedAge = projection == Math.Floor(projection) ? 1 : 0;
                    }
                    else
                    {
                        // Keeps only the fractional part of the projection age, for example 0.5
                        // for 50.5.
                        projectedAge = (projection - Math.Floor(projection)) * (projection > Math.Floor(projection) ? 1 : 0);
                    }
                }
                else if (interval == 1)
                {
                    projectedAge = projection - variables.Age;                       // pro_age_3          difference between projection age and age last birthday
                }

                // Rates are looked up by the integer age at the start of band i, and the lookup
                // rounds that age down to its 5-year row.
                var lambda = GetH1ForCurrentAge((int)Math.Floor(variables.Age + i - 1.0)) * riskRatio + GetH2ForCurrentAge((int)Math.Floor(variables.Age + i - 1.0));             // lambda             Calculated from h1 (calendar year block) * risk_rat + h2
                // exp(-cumulativeRisk) covers only earlier bands because cumulativeRisk is
                // increased after this line. Swapping the two lines would discount each band by
                // its own hazard as well.
                var p = GetH1ForCurrentAge((int)Math.Floor(variables.Age + i - 1.0)) * riskRatio / lambda * Math.Exp(-cumulativeRisk) * (1.0 - Math.Exp(-lambda * projectedAge));        // p_value            Calculated from risk_rat
                sum += p;                                                       // cum_risk           cumulative risk of p_value for each row added
                cumulativeRisk += (lambda * projectedAge);                             // risk_error         cumulative risk of lambda for each row added
                // Age is the age at the end of the band. ImputedRisk starts equal to AgeRisk and
                // is reweighted only on the imputation path in Calculate.
                var resultItem = new RiskResultItem
                {
                    Age = (int)Math.Floor(variables.Age) + i,
                    PiValue = p,
                    AgeRisk = sum,
                    AgeCumlitiveRisk = cumulativeRisk,
                    ImputedRisk = sum
                };

                result.ResultItems.Add(resultItem);
            }

            return result;
        }

        /// <summary>
        /// Encodes which answers are null as a sum of flags: BirthNumber 1, Birth 2, Alcohol 4,
        /// FH_BC 8, BBD 16, BMI 32 and Menarche 64. With BirthNumber and Alcohol missing the flags
        /// sum to 5 and the method returns 6. With nothing missing it returns 0, so any
        /// missing-data code lies from 2 to 128.
        /// </summary>
        private static int HasMissingData(Variables variables)
        {
            var missingDataType = 0;

            if (!variables.BirthNumber.HasValue)
            {
                missingDataType += 1;
            }

            if (!variables.Birth.HasValue)
            {
                missingDataType += 2;
            }

            if (!variables.Alcohol.HasValue)
            {
                missingDataType += 4;
            }

            if (!variables.FH_BC.HasValue)
            {
                missingDataType += 8;
            }

            if (!variables.BBD.HasValue)
            {
                missingDataType += 16;
            }

            if (!variables.BMI.HasValue)
            {
                missingDataType += 32;
            }

            if (!variables.Menarche.HasValue)
            {
                missingDataType += 64;
            }

            return missingDataType > 0 ? missingDataType + 1 : 0;   // This auto inserts birweight into options
        }

        /// <summary>
        /// Linear predictor: each answer times its beta coefficient, plus the category lookups and
        /// the intercept; CalculateRiskRate uses its exponential to scale the h1 rates. Birth,
        /// BirthNumberP, BBD, FH_BC, MenarcheP, BreastfeedP and Alcohol are read with .Value, which
        /// throws InvalidOperationException when any of them is null.
        /// </summary>
        private static double GetLp1Value(Variables variables, BetaVariables beta)
        {
            return GetPeriodLogValue(variables.Period, beta, false) +
                   GetAgeLogValue(variables.AgeP, beta) +
                   variables.Birth.Value * beta.IsBirth +
                   variables.BirthNumberP.Value * beta.BirthNumber +
                   variables.BBD.Value * beta.BBD +
                   variables.FH_BC.Value * beta.FH_BC +
                   GetMenarcheLogValue(variables.MenarcheP.Value, beta) +
                   variables.BreastfeedP.Value * beta.Breastfeed +
                   variables.Height_New * beta.Height +
                   GetBmiLogValue(variables.BMIP, beta, variables.MissingBmi) +
                   variables.Alcohol.Value * beta.Alcohol +
                   beta.Intercept;
        }

        /// <summary>
        /// Same sum as GetLp1Value, but with Period1 and Period2 swapped by GetPeriodLogValue and
        /// without the intercept.
        /// </summary>
        private static double GetLp2Value(Variables variables, BetaVariables beta)
        {
            return GetPeriodLogValue(variables.Period, beta, true) +
                   GetAgeLogValue(variables.AgeP, beta) +
                   variables.Birth.Value * beta.IsBirth +
                   variables.BirthNumberP.Value * beta.BirthNumber +
                   variables.BBD.Value * beta.BBD +
                   variables.FH_BC.Value * beta.FH_BC +
                   GetMenarcheLogValue(variables.MenarcheP.Value, beta) +
                   variables.BreastfeedP.Value * beta.Breastfeed +
                   variables.Height_New * beta.Height +
                   GetBmiLogValue(variables.BMIP, beta, variables.MissingBmi) +
                   variables.Alcohol.Value * beta.Alcohol;
        }

        /// <summary>
        /// Returns the h1 rate for the 5-year row at or below currentAge, capped at 75, so 47 reads
        /// row 45 and 83 reads row 75. First throws InvalidOperationException if the table has no
        /// row for that age.
        /// </summary>
        private double GetH1ForCurrentAge(int currentAge)
        {
            if (_h1RiskRates == null)
            {
                // Loaded once and then reused by every later call on this instance, including
                // calls from later Calculate runs.
                _h1RiskRates = _repo.GetRiskRatesByType("h1").ToList();
            }
            var riskAge = currentAge;
            while (riskAge % 5 != 0)
            {
                riskAge--;
            }
            if (riskAge > 75)
            {
                riskAge = 75;
            }
            return _h1RiskRates.First(x => x.Age == riskAge).Risk;
        }

        /// <summary>
        /// Same rounding, cap and caching as GetH1ForCurrentAge, applied to the h2 table.
        /// </summary>
        private double GetH2ForCurrentAge(int currentAge)
        {
            if (_h2RiskRates == null)
            {
                _h2RiskRates = _repo.GetRiskRatesByType("h2").ToList();
            }
            var riskAge = currentAge;
            while (riskAge % 5 != 0)
            {
                riskAge--;
            }
            if (riskAge > 75)
            {
                riskAge = 75;
            }
            return _h2RiskRates.First(x => x.Age == riskAge).Risk;
        }

        /// <summary>
        /// Period 1 is the baseline and adds nothing. For lp1, period 2 maps to Period2 and period
        /// 3 to Period1; for lp2 the mapping is reversed. Any other period value also gives 0.
        /// </summary>
        private static double GetPeriodLogValue(int period, BetaVariables variables, bool forLp2)
        {
            var result = 0.0;

            if (period == 1)
            {
                return result;
            }

            if (period == 2 && !forLp2)
            {
                result = variables.Period2;
            }
            else if (period == 3 && !forLp2)
            {
                result = variables.Period1;
            }
            else if (period == 2 && forLp2)
            {
                result = variables.Period1;
            }
            else if (period == 3 && forLp2)
            {
                result = variables.Period2;
            }

            return result;
        }

        /// <summary>
        /// Maps age groups 1 to 11 onto Age_G1 to Age_G11. Zero, negative values and anything above
        /// 11 contribute 0.
        /// </summary>
        private static double GetAgeLogValue(int age, BetaVariables variables)
        {
            var result = 0.0;

            if (age <= 0)
            {
                return result;
            }

            switch (age)
            {
                case 1:
                    {
                        result = variables.Age_G1;
                        break;
                    }
                case 2:
                    {
                        result = variables.Age_G2;
                        break;
                    }
                case 3:
                    {
                        result = variables.Age_G3;
                        break;
                    }
                case 4:
                    {
                        result = variables.Age_G4;
                        break;
                    }
                case 5:
                    {
                        result = variables.Age_G5;
                        break;
                    }
                case 6:
                    {
                        result = variables.Age_G6;
                        break;
                    }
                case 7:
                    {
                        result = variables.Age_G7;
                        break;
                    }
                case 8:
                    {
                        result = variables.Age_G8;
                        break;
                    }
                case 9:
                    {
                        result = variables.Age_G9;
                        break;
                    }
                case 10:
                    {
                        result = variables.Age_G10;
                        break;
                    }
                case 11:
                    {
                        result = variables.Age_G11;
                        break;
                    }
                default:
                    {
                        result = 0;
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// Maps menarche categories 1 to 6 onto Menarche1 to Menarche6; any other value contributes
        /// 0.
        /// </summary>
        private static double GetMenarcheLogValue(int menarche, BetaVariables variables)
        {
            var result = 0.0;

            if (menarche <= 0)
            {
                return result;
            }

            switch (menarche)
            {
                case 1:
                    {
                        result = variables.Menarche1;
                        break;
                    }
                case 2:
                    {
                        result = variables.Menarche2;
                        break;
                    }
                case 3:
                    {
                        result = variables.Menarche3;
                        break;
                    }
                case 4:
                    {
                        result = variables.Menarche4;
                        break;
                    }
                case 5:
                    {
                        result = variables.Menarche5;
                        break;
                    }
                case 6:
                    {
                        result = variables.Menarche6;
                        break;
                    }
                default:
                    {
                        result = 0;
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// Uses bmi if it is set, otherwise missingBmi. Categories 1 to 3 map to BMI1 to BMI3; a
        /// null, zero, negative or higher category contributes 0.
        /// </summary>
        private static double GetBmiLogValue(int? bmi, BetaVariables variables, int? missingBmi)
        {
            var result = 0.0;

            if (!bmi.HasValue)
            {
                bmi = missingBmi;
            }
            if (!bmi.HasValue || bmi.Value <= 0)
            {
                return result;
            }

            switch (bmi.Value)
            {
                case 1:
                    {
                        result = variables.BMI1;
                        break;
                    }
                case 2:
                    {
                        result = variables.BMI2;
                        break;
                    }
                case 3:
                    {
                        result = variables.BMI3;
                        break;
                    }
                default:
                    {
                        result = 0;
                        break;
                    }
            }

            return result;
        }
        #endregion

        #region Dipose method
        /// <summary>
        /// Releases the owned repository and suppresses finalization for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only a direct Dispose call releases the repository.
            if (!disposing)
            {
                return;
            }
            _repo.Dispose();
        }
        #endregion
    }
}
