/*
 * Lets the user edit two sets of risk values, stored under the types "h1" and "h2" and keyed by
 * the ages 20 to 75 in steps of five, then write them back to a Repository. The constructor reads
 * both sets once into 24 double fields. Bindable string properties format those fields with the
 * invariant culture and parse user edits back into them. UpdateRiskRates fetches the rows again,
 * copies each field onto the row with the matching age, saves and closes the screen. The screen
 * owns its Repository and releases it in Dispose.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using RiskPredictionModel.Common;
using RiskPredictionModel.Common.Data;

namespace RiskPredictionModel.WPF.ViewModels
{
    /// <summary>
    /// Caliburn.Micro Screen supplies DisplayName, NotifyOfPropertyChange and TryClose, all used
    /// below; IDisposable exists so the owned repository can be released.
    /// </summary>
    public class RiskRatesViewModel : Caliburn.Micro.Screen, IDisposable
    {
        #region Fields

        /// <summary>
        /// Working copy of the "h1" rates, one field per age from 20 to 75. The constructor sets
        /// these, the H1Axx setters overwrite them, and UpdateRiskRates reads them when saving.
        /// </summary>
        double _h1A20;
        double _h1A25;
        double _h1A30;
        double _h1A35;
        double _h1A40;
        double _h1A45;
        double _h1A50;
        double _h1A55;
        double _h1A60;
        double _h1A65;
        double _h1A70;
        double _h1A75;
        /// <summary>
        /// Working copy of the "h2" rates, laid out the same way as the h1 fields and written back
        /// by the second loop in UpdateRiskRates.
        /// </summary>
        double _h2A20;
        double _h2A25;
        double _h2A30;
        double _h2A35;
        double _h2A40;
        double _h2A45;
        double _h2A50;
        double _h2A55;
        double _h2A60;
        double _h2A65;
        double _h2A70;
        double _h2A75;

        /// <summary>
        /// Created in the constructor and shared by the constructor, UpdateRiskRates and Dispose;
        /// once disposed, the instance should not be used to save again.
        /// </summary>
        readonly Repository _repo;

        #endregion

        #region ctor

        /// <summary>
        /// Loads every editable value up front, so the view's first binding pass reads real data
        /// rather than zeros.
        /// </summary>
        public RiskRatesViewModel()
        {
            _repo = new Repository();
            DisplayName = "Risk Prediction Model";

            // ToList reads each set once, so the twelve First lookups below search an in-memory
            // list instead of calling the repository again.
            var listH1 = _repo.GetRiskRatesByType("h1").ToList();
            var listH2 = _repo.GetRiskRatesByType("h2").ToList();

            // First throws InvalidOperationException when no row has the age, so construction
            // fails unless both sets contain all twelve ages. If an age appears twice, the first
            // row found wins, and rows for other ages are ignored here.
            _h1A20 = listH1.First(x => x.Age == 20).Risk;
            _h1A25 = listH1.First(x => x.Age == 25).Risk;
            _h1A30 = listH1.First(x => x.Age == 30).Risk;
            _h1A35 = listH1.First(x => x.Age == 35).Risk;
            _h1A40 = listH1.First(x => x.Age == 40).Risk;
            _h1A45 = listH1.First(x => x.Age == 45).Risk;
            _h1A50 = listH1.First(x => x.Age == 50).Risk;
            _h1A55 = listH1.First(x => x.Age == 55).Risk;
            _h1A60 = listH1.First(x => x.Age == 60).Risk;
            _h1A65 = listH1.First(x => x.Age == 65).Risk;
            _h1A70 = listH1.First(x => x.Age == 70).Risk;
            _h1A75 = listH1.First(x => x.Age == 75).Risk;

            _h2A20 = listH2.First(x => x.Age == 20).Risk;
            _h2A25 = listH2.First(x => x.Age == 25).Risk;
            _h2A30 = listH2.First(x => x.Age == 30).Risk;
            _h2A35 = listH2.First(x => x.Age == 35).Risk;
            _h2A40 = listH2.First(x => x.Age == 40).Risk;
            _h2A45 = listH2.First(x => x.Age == 45).Risk;
            _h2A50 = listH2.First(x => x.Age == 50).Risk;
            _h2A55 = listH2.First(x => x.Age == 55).Risk;
            _h2A60 = listH2.First(x => x.Age == 60).Risk;
            _h2A65 = listH2.First(x => x.Age == 65).Risk;
            _h2A70 = listH2.First(x => x.Age == 70).Risk;
            _h2A75 = listH2.First(x => x.Age == 75).Risk;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Age captions come straight from the resource class. They never change while the screen
        /// is open, so they raise no change notification.
        /// </summary>
        public string Age20Label
        {
            get
            {
                return RiskPredictionModelResources.Age20;
            }
        }

        public string Age25Label
        {
            get
            {
                return RiskPredictionModelResources.Age25;
            }
        }

        public string Age30Label
        {
            get
            {
                return RiskPredictionModelResources.Age30;
            }
        }

        public string Age35Label
        {
            get
            {
                return RiskPredictionModelResources.Age35;
            }
        }

        public string Age40Label
        {
            get
            {
                return RiskPredictionModelResources.Age40;
            }
        }

        public string Age45Label
        {
            get
            {
                return RiskPredictionModelResources.Age45;
            }
        }

        public string Age50Label
        {
            get
            {
                return RiskPredictionModelResources.Age50;
            }
        }

        public string Age55Label
        {
            get
            {
                return RiskPredictionModelResources.Age55;
            }
        }

        public string Age60Label
        {
            get
            {
                return RiskPredictionModelResources.Age60;
            }
        }

        public string Age65Label
        {
            get
            {
                return RiskPredictionModelResources.Age65;
            }
        }

        public string Age70Label
        {
            get
            {
                return RiskPredictionModelResources.Age70;
            }
        }

        public string Age75Label
        {
            get
            {
                return RiskPredictionModelResources.Age75;
            }
        }

        /// <summary>
        /// Captions for the two rate sets, read from resources like the age captions.
        /// </summary>
        public string H1Label
        {
            get { return RiskPredictionModelResources.H1Label; }
        }

        public string H2Label
        {
            get { return RiskPredictionModelResources.H2Label; }
        }

        /// <summary>
        /// The getter formats with the invariant culture, so a value shows as "0.15" whatever the
        /// user's regional settings. The setter parses text in the same culture, which keeps the
        /// displayed and parsed forms consistent.
        /// </summary>
        public string H1A20
        {
            get { return _h1A20.ToString(CultureInfo.InvariantCulture); }
            set
            {
                // The field is reset before parsing, so text that fails to parse leaves 0 rather
                // than the previous value.
                _h1A20 = 0;
                // NumberStyles.Float accepts surrounding whitespace, a leading sign, a decimal
                // point and an exponent, but not group separators. For example, "0.15" gives 0.15
                // and "1e-3" gives 0.001, while "1,5", "abc" and empty text all give 0. The return
                // value is ignored.
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h1A20);
                // Notification is raised even when parsing fails, so the view reads the getter
                // again and shows "0" in place of rejected text.
                NotifyOfPropertyChange(() => H1A20);
            }
        }

        /// <summary>
        /// Same reset, parse and notify sequence as H1A20; only the backing field differs.
        /// </summary>
        public string H1A25
        {
            get { return _h1A25.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h1A25 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h1A25);
                NotifyOfPropertyChange(() => H1A25);
            }
        }

        public string H1A30
        {
            get { return _h1A30.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h1A30 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h1A30);
                NotifyOfPropertyChange(() => H1A30);
            }
        }

        public string H1A35
        {
            get { return _h1A35.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h1A35 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h1A35);
                NotifyOfPropertyChange(() => H1A35);
            }
        }

        public string H1A40
        {
            get { return _h1A40.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h1A40 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h1A40);
                NotifyOfPropertyChange(() => H1A40);
            }
        }

        public string H1A45
        {
            get { return _h1A45.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h1A45 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h1A45);
                NotifyOfPropertyChange(() => H1A45);
            }
        }

        public string H1A50
        {
            get { return _h1A50.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h1A50 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h1A50);
                NotifyOfPropertyChange(() => H1A50);
            }
        }

        public string H1A55
        {
            get { return _h1A55.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h1A55 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h1A55);
                NotifyOfPropertyChange(() => H1A55);
            }
        }

        public string H1A60
        {
            get { return _h1A60.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h1A60 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h1A60);
                NotifyOfPropertyChange(() => H1A60);
            }
        }

        public string H1A65
        {
            get { return _h1A65.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h1A65 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h1A65);
                NotifyOfPropertyChange(() => H1A65);
            }
        }

        public string H1A70
        {
            get { return _h1A70.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h1A70 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h1A70);
                NotifyOfPropertyChange(() => H1A70);
            }
        }

        /// <summary>
        /// Last of the h1 properties. Each one has to match a case in the first loop of
        /// UpdateRiskRates, or its edits are never saved.
        /// </summary>
        public string H1A75
        {
            get { return _h1A75.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h1A75 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h1A75);
                NotifyOfPropertyChange(() => H1A75);
            }
        }

        /// <summary>
        /// The h2 properties follow the same pattern as the h1 ones but write the _h2Axx fields,
        /// which the second loop of UpdateRiskRates reads.
        /// </summary>
        public string H2A20
        {
            get { return _h2A20.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h2A20 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h2A20);
                NotifyOfPropertyChange(() => H2A20);
            }
        }

        public string H2A25
        {
            get { return _h2A25.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h2A25 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h2A25);
                NotifyOfPropertyChange(() => H2A25);
            }
        }

        public string H2A30
        {
            get { return _h2A30.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h2A30 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h2A30);
                NotifyOfPropertyChange(() => H2A30);
            }
        }

        public string H2A35
        {
            get { return _h2A35.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h2A35 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h2A35);
                NotifyOfPropertyChange(() => H2A35);
            }
        }

        public string H2A40
        {
            get { return _h2A40.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h2A40 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h2A40);
                NotifyOfPropertyChange(() => H2A40);
            }
        }

        public string H2A45
        {
            get { return _h2A45.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h2A45 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h2A45);
                NotifyOfPropertyChange(() => H2A45);
            }
        }

        /// <summary>
        /// Text that cannot be parsed here becomes 0, and that 0 is saved unless the user corrects
        /// it first.
        /// </summary>
        public string H2A50
        {
            get { return _h2A50.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h2A50 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h2A50);
                NotifyOfPropertyChange(() => H2A50);
            }
        }

        public string H2A55
        {
            get { return _h2A55.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h2A55 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h2A55);
                NotifyOfPropertyChange(() => H2A55);
            }
        }

        public string H2A60
        {
            get { return _h2A60.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h2A60 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h2A60);
                NotifyOfPropertyChange(() => H2A60);
            }
        }

        public string H2A65
        {
            get { return _h2A65.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h2A65 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h2A65);
                NotifyOfPropertyChange(() => H2A65);
            }
        }

        public string H2A70
        {
            get { return _h2A70.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h2A70 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h2A70);
                NotifyOfPropertyChange(() => H2A70);
            }
        }

        /// <summary>
        /// Last editable value. Adding another age means adding a field, a property, a constructor
        /// lookup and a case in the matching loop.
        /// </summary>
        public string H2A75
        {
            get { return _h2A75.ToString(CultureInfo.InvariantCulture); }
            set
            {
                _h2A75 = 0;
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _h2A75);
                NotifyOfPropertyChange(() => H2A75);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the edited fields back and closes the screen. It fetches the rows again instead
        /// of keeping the objects read in the constructor, and changes those objects in place
        /// before calling SaveChanges on the same repository instance.
        /// </summary>
        public void UpdateRiskRates()
        {
            // ToList fixes the set of rows that the loops below change before SaveChanges is
            // called.
            var listH1 = _repo.GetRiskRatesByType("h1").ToList();
            var listH2 = _repo.GetRiskRatesByType("h2").ToList();

            // Each h1 row gets the field for its age. Rows whose age is not listed keep their
            // current risk, and duplicate rows for one age all get the same value.
            foreach (var riskRate in listH1)
            {
                switch (riskRate.Age)
                {
                    // Each case label must match an age used in the constructor, or that value is
                    // loaded and edited but never saved.
                    case 20:
                        riskRate.Risk = _h1A20;
                        break;

                    case 25:
                        riskRate.Risk = _h1A25;
                        break;

                    case 30:
                        riskRate.Risk = _h1A30;
                        break;

                    case 35:
                        riskRate.Risk = _h1A35;
                        break;

                    case 40:
                        riskRate.Risk = _h1A40;
                        break;

                    case 45:
                        riskRate.Risk = _h1A45;
                        break;

                    case 50:
                        riskRate.Risk = _h1A50;
                        break;

                    case 55:
                        riskRate.Risk = _h1A55;
                        break;

                    case 60:
                        riskRate.Risk = _h1A60;
                        break;

                    case 65:
                        riskRate.Risk = _h1A65;
                        break;

                    case 70:
                        riskRate.Risk = _h1A70;
                        break;

                    case 75:
                        riskRate.Risk = _h1A75;
                        break;
                }
            }

            // The h2 rows are handled exactly like the h1 rows, reading the _h2Axx fields.
            foreach (var riskRate in listH2)
            {
                switch (riskRate.Age)
                {
                    case 20:
                        riskRate.Risk = _h2A20;
                        break;

                    case 25:
                        riskRate.Risk = _h2A25;
                        break;

                    case 30:
                        riskRate.Risk = _h2A30;
                        break;

                    case 35:
                        riskRate.Risk = _h2A35;
                        break;

                    case 40:
                        riskRate.Risk = _h2A40;
                        break;

                    case 45:
                        riskRate.Risk = _h2A45;
                        break;

                    case 50:
                        riskRate.Risk = _h2A50;
                        break;

                    case 55:
                        riskRate.Risk = _h2A55;
                        break;

                    case 60:
                        riskRate.Risk = _h2A60;
                        break;

                    case 65:
                        riskRate.Risk = _h2A65;
                        break;

                    case 70:
                        riskRate.Risk = _h2A70;
                        break;

                    case 75:
                        riskRate.Risk = _h2A75;
                        break;
                }
            }

            // TryClose comes after SaveChanges, so the screen closes only when saving succeeds.
            try
            {
                _repo.SaveChanges();
                TryClose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes without saving. The edits exist only in this instance's fields, so they are not
        /// written to the repository.
        /// </summary>
        public void CloseRiskRates()
        {
            TryClose();
        }
        #endregion

        #region Destructor, Dispose, Finalizer

        /// <summary>
        /// Standard dispose pattern. It releases the repository and tells the GC that no
        /// finalization is needed for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Within this class only Dispose() calls this, passing true. The repository is disposed
        /// only when disposing is true, because it is a managed object and may already have been
        /// finalized otherwise. Derived classes can override this to release their own resources
        /// and should call the base method.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _repo.Dispose();
            }
        }

        #endregion
    }
}
