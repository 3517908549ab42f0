using Caliburn.Micro;
using RiskPredictionModel.Common;
using RiskPredictionModel.Common.Models;
using RiskPredictionModel.WPF.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace RiskPredictionModel.WPF.ViewModels
{
    /// <summary>
    /// The main ViewModel for the main Screen view for the application.
    /// It is the default view that is loaded when the application starts
    /// </summary>
    [Export(typeof(IShell))]
    public class MainViewModel : Screen, IShell, IHandle<string>
    {
        // The window Manager Instance
        private readonly IWindowManager _windowManager;

        // The event Aggreagator Instance
        private readonly IEventAggregator _events;

        // The age variable
        private double _age = 0;

        // The age at menarche value.
        private double? _ageMenarche = null;

        // The Breast Benign Disease Variable
        private string _bbd = null;

        // First Degree hormonal breast cancer variable
        private string _fhbc = null;

        // Alcohol variable
        private string _alcohol = null;

        // Number of Births variable
        private int? _numBirth = null;

        // Breastfeed variable
        private double? _durationBreastfeed = null;

        // Height of patient
        private double? _height = null;

        // Weight of patient
        private double? _weight = null;

        // Message List, key is identifier when adding and removing items, and the value is the message to be displaed
        private readonly Dictionary<string, string> _messageList = new Dictionary<string, string>();

        // A Regex formula used when validating all double/decimal inputs by the user
        private readonly Regex _decimalRegex = new Regex("^\\d+[\\.,]?\\d*$");

        // Prevents running calculation if this is true, this is for running a calculation or for missing item updates
        private bool _preventCalculation = false;

        // Backing field for Age
        private string _ageString;

        // Backing field for Age At Menarche
        private string _ageMenarcheString;

        // Backing field for Number of Birth
        private string _numBirthString;

        // Backing field for Duration on Breast Feeding
        private string _durationBreastfeedString;

        // Backing field for Heigh
        private string _heightString;

        // BAcking field for Weight
        private string _weightString;

        /// <summary>
        /// The importing constructor used by MEF when the application starts
        /// Exported as the IShell, this constructor is only called once.
        /// </summary>
        /// <param name="windowManager">The window Manager</param>
        /// <param name="events">the Event Aggregator</param>
        [ImportingConstructor]
        public MainViewModel(IWindowManager windowManager, IEventAggregator events)
        {
            _windowManager = windowManager;
            _events = events;
            // Subscribing here lets Handle receive the string messages that lock and unlock the
            // calculation button.
            _events.Subscribe(this);
            this.DisplayName = "Risk Prediction Model";
        }

        /// <summary>
        /// The quesion label for the age textbox
        /// </summary>
        public string AgeQuestion
        {
            get
            {
                return RiskPredictionModelResources.QCurrentAge;
            }
        }

        /// <summary>
        /// The age answer, the value is validated and limited, then NotifyOfPropertyChange is called
        /// so that it will update the textbox
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(RiskPredictionModelResources), ErrorMessageResourceName = "AgeQuestionErrorMessage")]
        [Range(20, 80, ErrorMessageResourceType = typeof(RiskPredictionModelResources), ErrorMessageResourceName = "AgeQuestionErrorMessage")]
        public string Age
        {
            get
            {
                return _ageString;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    AddMessage("age", "Age is required to run calculation.");
                    _age = 0;
                    _ageString = string.Empty;
                    NotifyOfPropertyChange(() => Age);
                    NotifyOfPropertyChange(() => CanRunCalculation);
                    return;
                }
                // Text that is not digits with an optional single '.' or ',' is ignored, and the
                // previous age is kept. Whether a comma actually parses depends on the current
                // culture used by double.TryParse.
                if (!_decimalRegex.IsMatch(value) && !string.IsNullOrEmpty(value))
                    return;

                _ageString = value;

                double tempAge = 0;

                if (double.TryParse(value, out tempAge))
                {

                    // The warning is kept under the "age" key, so typing a valid age replaces or
                    // removes it.
                    if (tempAge < 20)
                        this.AddMessage("age", "Age is less then 20, Age must be between 20 - 79");
                    else
                        this.RemoveMessage("age");

                    // Ages of 80 or more are capped rather than rejected. For example, typing 85
                    // stores 79 and rewrites the textbox to "79".
                    if (tempAge >= 80)
                    {
                        _age = 79;
                        _ageString = "79";
                    }
                    else
                    {
                        _age = tempAge;
                    }
                }
                NotifyOfPropertyChange(() => Age);
                NotifyOfPropertyChange(() => CanRunCalculation);
            }
        }

        /// <summary>
        /// the Age of Menarche question label
        /// </summary>
        public string AgeMenarcheQuestion { get { return RiskPredictionModelResources.QAgeMenarche; } }

        /// <summary>
        /// Age of Menarche answer value
        /// </summary>
        public string AgeMenarche
        {
            get
            {
                return _ageMenarcheString;
            }
            set
            {
                // Unlike the other numeric fields, text that fails the pattern here clears the
                // value and its warning instead of keeping the previous entry.
                if (!_decimalRegex.IsMatch(value) && !string.IsNullOrEmpty(value))
                {
                    RemoveMessage("ageMenarche");
                    this._ageMenarche = null;
                    this._ageMenarcheString = string.Empty;
                    NotifyOfPropertyChange(() => CanRunCalculation);
                    return;
                }

                this._ageMenarcheString = value;

                double tempAgeMenarche = 0.0;

                if (double.TryParse(value, out tempAgeMenarche))
                {
                    if (tempAgeMenarche < 8)
                    {
                        this.AddMessage("ageMenarche", "Age of first menstrual period iss less then 8, will be defaulted to 8 when you run the calculation.");
                    }
                    else
                    {
                        this.RemoveMessage("ageMenarche");
                    }

                    // Both branches store the typed value unchanged. Values under 8 are only
                    // raised to 8 in RunCalculation.
                    if (tempAgeMenarche < 8)
                    {
                        _ageMenarche = tempAgeMenarche;
                    }
                    else
                    {
                        _ageMenarche = tempAgeMenarche;
                    }
                }
                else
                {
                    // Text that matches the pattern but does not parse, such as an empty string,
                    // leaves the value unknown.
                    _ageMenarche = null;
                }
                NotifyOfPropertyChange(() => AgeMenarche);
                NotifyOfPropertyChange(() => CanRunCalculation);
            }
        }

        /// <summary>
        /// The Breast Benign Disease question label
        /// </summary>
        public string BbdQuestion { get { return RiskPredictionModelResources.QBBD; } }

        /// <summary>
        /// The binded items for the Breast Benign Disease Combobox
        /// </summary>
        public ObservableCollection<string> BbdAnwsers { get { return ComboBoxHelpers.GetComboBoxItems(); } }

        /// <summary>
        /// The selected answer for the Breast Benign Disease
        /// </summary>
        public string SelectedBbdAnwser
        {
            // When nothing has been selected yet, the getter shows the first combobox item, but
            // _bbd stays null and is still counted as missing.
            get
            {
                if (string.IsNullOrEmpty(_bbd))
                {
                    return this.BbdAnwsers.First();
                }
                else
                {
                    return _bbd;
                }
            }
            set
            {
                _bbd = value;
                NotifyOfPropertyChange(() => SelectedBbdAnwser);
                NotifyOfPropertyChange(() => CanRunCalculation);
            }
        } 

        /// <summary>
        /// Converts the SelectedBbdAnwser string to an int value
        /// </summary>
        private int? BbdValue
        {
            get
            {
                // Only the exact texts "No" and "Yes" map to 0 and 1. Any other item, including
                // "Unknown", gives null.
                if (SelectedBbdAnwser == "No")
                    return 0;
                else if (SelectedBbdAnwser == "Yes")
                    return 1;

                return null;
            }
        }

        /// <summary>
        /// The First Degree hormonal breast cancer question
        /// </summary>
        public string FhbcQuestion { get { return RiskPredictionModelResources.QFHBC; } }

        /// <summary>
        /// The binded items for the First Degree hormonal breast cancer Combobox
        /// </summary>
        public ObservableCollection<string> FhbcAnwsers { get { return ComboBoxHelpers.GetComboBoxItems(); } }

        /// <summary>
        /// The selected anwser for First Degree hormonal breast cancer
        /// </summary>
        public string SelectedFhbcAnwser { get
            {
                if (string.IsNullOrEmpty(_fhbc))
                {
                    return this.FhbcAnwsers.First();
                }
                else
                {
                    return _fhbc;
                } }
            set
            {
                _fhbc = value;
                NotifyOfPropertyChange(() => SelectedFhbcAnwser);
                NotifyOfPropertyChange(() => CanRunCalculation);
            }
        }

        /// <summary>
        /// Converts the SelectedFhbcAnwser string to an int value
        /// </summary>
        private int? FhbcValue
        {
            get
            {
                if (SelectedFhbcAnwser == "No")
                    return 0;
                else if (SelectedFhbcAnwser == "Yes")
                    return 1;

                return null;
            }
        }

        /// <summary>
        /// The Alchol question
        /// </summary>
        public string AlcoholQuestion { get { return RiskPredictionModelResources.QAlcohol; } }

        /// <summary>
        /// The binded items for the Alcohol Combobox
        /// </summary>
        public ObservableCollection<string> AlcoholAnwsers { get { return ComboBoxHelpers.GetComboBoxItems(); } }

        /// <summary>
        /// The selected anwser for Alcohol
        /// </summary>
        public string SelectedAlcoholAnwser
        {
            get
            {
                if (string.IsNullOrEmpty(_alcohol))
                {
                    return this.AlcoholAnwsers.First();
                }
                return _alcohol;
            }
            set
            {
                _alcohol = value;
                NotifyOfPropertyChange(() => SelectedAlcoholAnwser);
                NotifyOfPropertyChange(() => CanRunCalculation);
            }
        } 

        /// <summary>
        /// Converts the SelectedAlcoholAnwser string to an int value
        /// </summary>
        private int? AlcoholValue
        {
            get
            {
                if (SelectedAlcoholAnwser == "No")
                    return 0;
                else if (SelectedAlcoholAnwser == "Yes")
                    return 1;

                return null;
            }
        }

        /// <summary>
        /// the Birth question
        /// </summary>
        public string NumBirthQuestion { get { return RiskPredictionModelResources.QNumBirth; } }

        /// <summary>
        /// The selected value for the number of births
        /// </summary>
        public string NumBirth { get {
                return _numBirthString;
            }
            set
            {
                int tempBirth = 0;
                if (string.IsNullOrEmpty(value))
                {
                    this._numBirthString = value;
                    this._numBirth = null;
                    NotifyOfPropertyChange(() => IsBirth);
                    NotifyOfPropertyChange(() => NumBirth);
                    NotifyOfPropertyChange(() => CanRunCalculation);
                    return;
                }
                if (!string.IsNullOrEmpty(value) && !int.TryParse(value, out tempBirth))
                {
                    return;
                }
                this._numBirthString = value;
                // The typed text is kept as entered, but the value used is capped at 14. For
                // example, "20" is shown while 14 is sent. Text that is not an integer is ignored,
                // and the previous value is kept.
                _numBirth = tempBirth > 14 ? 14 : tempBirth;
                NotifyOfPropertyChange(() => IsBirth);
                NotifyOfPropertyChange(() => NumBirth);
                NotifyOfPropertyChange(() => CanRunCalculation);
            }
        }

        /// <summary>
        /// Converts the NumBirth string to an int value
        /// </summary>
        private int? IsBirth
        {
            get
            {
                if(_numBirth == null)
                    return null;

                // This reduces the birth count to "any births", where 0 gives 0 and 3 gives 1.
                return _numBirth >= 1 ? 1 : 0;
            }
        }

        /// <summary>
        /// the duration Breast Feeding question
        /// </summary>
        public string DurationBreastfeedQuestion { get { return RiskPredictionModelResources.QDurationBreastfeed; } }

        /// <summary>
        /// The saved durarion breast feed value
        /// </summary>
        public string DurationBreastfeed
        {
            get
            {
                return _durationBreastfeedString;
            }
            set
            {
                if (!_decimalRegex.IsMatch(value) && !string.IsNullOrEmpty(value))
                    return;
                this._durationBreastfeedString = value;
                double tempDurationBreastfeed = 0;
                if (double.TryParse(value, out tempDurationBreastfeed))
                {
                    _durationBreastfeed = tempDurationBreastfeed;
                }
                else
                {
                    _durationBreastfeed = null;
                }
                NotifyOfPropertyChange(() => DurationBreastfeed);
                NotifyOfPropertyChange(() => CanRunCalculation);
            }
        }

        /// <summary>
        /// Height question
        /// </summary>
        public string HeightQuestion { get { return RiskPredictionModelResources.QHeight; } }

        /// <summary>
        /// Height value of user
        /// </summary>
        public string YourHeight
        {
            get
            {
                return _heightString;
            }
            set
            {
                if (!_decimalRegex.IsMatch(value) && !string.IsNullOrEmpty(value))
                    return;

                _heightString = value;
                double tempHeight = 0;
                if (double.TryParse(value, out tempHeight))
                {
                    // Heights above 190 are capped to 190 and the textbox is rewritten. The lower
                    // bound of 120 is only applied in RunCalculation.
                    if (tempHeight > 190)
                    {
                        _height = 190;
                        _heightString = "190";
                    }
                    else
                    {
                        _height = tempHeight;
                    }
                }
                else
                {
                    _height = null;
                }
                NotifyOfPropertyChange(() => YourHeight);
                NotifyOfPropertyChange(() => CanRunCalculation);
            }
        }

        /// <summary>
        /// Weight question
        /// </summary>
        public string WeightQuestion { get { return RiskPredictionModelResources.QWeight; } }

        /// <summary>
        /// Weight value saved
        /// </summary>
        public string Weight
        {
            get
            {
                return _weightString;
            }
            set
            {
                if (!_decimalRegex.IsMatch(value) && !string.IsNullOrEmpty(value))
                    return;
                _weightString = value;
                double tempWeight = 0;
                if (double.TryParse(value, out tempWeight))
                {
                    // Weights above 300 are capped to 300, and the textbox is rewritten to match.
                    if (tempWeight > 300)
                    {
                        this._weight = 300;
                        this._weightString = "300";
                    }
                    else
                    {
                        this._weight = tempWeight;
                    }
                }
                else
                {
                    _weight = null;
                }
                NotifyOfPropertyChange(() => Weight);
                NotifyOfPropertyChange(() => CanRunCalculation);
            }
        }

        /// <summary>
        /// The Bmi value(weight/(height_m^2)
        /// </summary>
        public double Bmi
        {
            get
            {
                if (_height.HasValue && _weight.HasValue)
                {
                    // Height is in centimetres, so it is divided by 100 to give metres. For
                    // example, 60 kg at 160 cm gives 60 / 1.6² ≈ 23.44. The result is 0 when
                    // either value is missing.
                    return this._weight.Value / Math.Pow((this._height.Value / 100), 2);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// When there is a message, display it on the main view under the calculate button
        /// </summary>
        public string Message
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (var item in _messageList)
                {
                    sb.AppendLine(item.Value);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Add a message to display on the main view, an existing message with the same key is replaced
        /// </summary>
        /// <param name="key">the key, used for clicks manipulating message when opening another window</param>
        /// <param name="message">the message to display</param>
        public void AddMessage(string key, string message)
        {
            // Existing keys are removed first because Dictionary.Add throws on a duplicate key.
            if (_messageList.ContainsKey(key))
                _messageList.Remove(key);

            _messageList.Add(key, message);
            NotifyOfPropertyChange(() => Message);
        }

        /// <summary>
        ///  remove the message based on the passed key
        /// </summary>
        /// <param name="key">the key of the message to remove</param>
        public void RemoveMessage(string key)
        {
            // Removing a key that is not present does nothing, so callers can call this without
            // checking first.
            _messageList.Remove(key);
            NotifyOfPropertyChange(() => Message);
        }

        /// <summary>
        /// determines when to enable and disable the Run Calculation button
        /// will look at all fields, and calculate the amount of fields are empty/null/unknown
        /// If there are more then three fields that are not set, it will disable otherwise return true
        /// </summary>
        public bool CanRunCalculation
        {
            get
            {
                if (_preventCalculation)
                {
                    return false;
                }
                // Only an age in the range 20 to 79 enables the button. An empty or cleared age
                // leaves _age at 0, so the button stays disabled whatever the other answers are.
                if (this._age < 20 || this._age >= 80)
                    return false;

                // Seven slots are counted. Height and weight together count as a single slot
                // because both are needed for BMI, so missing only one of them costs the same as
                // missing both.
                int missingCount = 0;

                if (!_ageMenarche.HasValue)
                    missingCount++;

                // A null field and the text "Unknown" both count as missing, and the comparison
                // ignores case. The getter shows the first combobox item when the field is null,
                // but that first item is not what is counted here.
                if (string.IsNullOrEmpty(_bbd) || _bbd.ToLower() == "unknown")
                    missingCount++;

                if (string.IsNullOrEmpty(_fhbc) || _fhbc.ToLower() == "unknown")
                    missingCount++;

                if (string.IsNullOrEmpty(_alcohol) || _alcohol.ToLower() == "unknown")
                    missingCount++;

                if (!_numBirth.HasValue)
                    missingCount++;

                if (!_durationBreastfeed.HasValue)
                    missingCount++;

                if(!_height.HasValue || !_weight.HasValue)
                    missingCount++;

                // Up to three missing or unknown slots are allowed. For example, with no menarche,
                // Alcohol "Unknown" and no weight, the count is 3 and the button is enabled.
                // Adding an unknown BBD makes it 4 and disables the button. This getter also adds
                // or removes the "Missing" message as a side effect, so every property change that
                // re-reads it refreshes that message.
                if (missingCount > 3)
                {
                    this.AddMessage("Missing", "Too many missing/unknown variables. Please enter more varialbes");
                    return false;
                }
                else
                {
                    this.RemoveMessage("Missing");
                    return true;
                }
            }
        }

        /// <summary>
        /// Runs the calculation, if results mets requirements, it will also modify a few inputs so that the correct results are generated
        /// all items are validated at this point, so there is no need to validate
        /// </summary>
        public void RunCalculation()
        {

            // The flag is set before the work starts so that CanRunCalculation returns false
            // straight away and the button cannot start a second run. It is only cleared when
            // Handle receives "calculated", so the results window, or whatever it sends through
            // the event aggregator, must publish that string or the button stays disabled.
            _preventCalculation = true;
            this.AddMessage("Calculating", "A Calculation is running, please wait for results before running another calculation");
            NotifyOfPropertyChange(() => Message);
            NotifyOfPropertyChange(() => CanRunCalculation);
            Task.Run(() =>
            {
                // Any height under 120, 0 included, is raised to 120, so 100 cm becomes 120 cm and
                // the textbox is updated to match, and BMI never divides by zero.
                if (_height.HasValue && _height < 120)
                {
                    _height = 120;
                    _heightString = _height.ToString();
                    NotifyOfPropertyChange(() => YourHeight);
                }
                // The Age setter never lets _age fall below 20 while the button is enabled,
                // because CanRunCalculation rejects anything under 20. This line only matters if
                // the method is called some other way.
                if(_age < 20)
                {
                    _age = 20;
                }
                // Menarche under 8 is accepted while typing, with a warning, and is only raised to
                // 8 here. For example, 6.5 is sent to the calculation as 8, but the textbox still
                // shows 6.5.
                if(_ageMenarche.HasValue && _ageMenarche < 8)
                {
                    _ageMenarche = 8;
                }

                // Unknown answers are passed as null rather than dropped. The Yes/No lookups
                // return null for any other combobox text, and CanRunCalculation has already
                // limited the number of unknowns to three.
                Variables variables = new Variables()
                {
                    Age = _age,
                    Menarche = _ageMenarche,
                    BBD = this.BbdValue,
                    FH_BC = this.FhbcValue,
                    Alcohol = this.AlcoholValue,
                    BirthNumber = _numBirth,
                    Breastfeed = this._durationBreastfeed,
                    Height = this._height,
                    Weight = this._weight
                };
                // The Variables object is built on the worker thread, but the window has to be
                // created and shown on the UI thread, so it is marshalled through Caliburn.Micro.
                Caliburn.Micro.Execute.OnUIThread(() =>
                    {
                        _windowManager.ShowWindow(new CalculationViewModel(_events, variables));
                    }
                );
            });
        }

        /// <summary>
        /// When Clear button is pressed, clear all values
        /// </summary>
        public void ClearValues()
        {
            this._age = 0;
            this._ageMenarche = null;
            // Setting the combos to "Unknown" rather than null makes them show "Unknown" instead
            // of the first item, and each still counts as missing.
            this._bbd = "Unknown";
            this._fhbc = "Unknown";
            this._alcohol = "Unknown";
            this._numBirth = null;
            this._durationBreastfeed = null;
            this._height = null;
            this._weight = null;
            this._ageString = string.Empty;
            this._ageMenarcheString = string.Empty;
            this._numBirthString = string.Empty;
            this._durationBreastfeedString = string.Empty;
            this._heightString = string.Empty;
            this._weightString = string.Empty;

            NotifyOfPropertyChange(() => Age);
            NotifyOfPropertyChange(() => AgeMenarche);
            NotifyOfPropertyChange(() => SelectedBbdAnwser);
            NotifyOfPropertyChange(() => SelectedFhbcAnwser);
            NotifyOfPropertyChange(() => SelectedAlcoholAnwser);
            NotifyOfPropertyChange(() => NumBirth);
            NotifyOfPropertyChange(() => DurationBreastfeed);
            NotifyOfPropertyChange(() => YourHeight);
            NotifyOfPropertyChange(() => Weight);
            // With the age cleared, this always disables the button.
            NotifyOfPropertyChange(() => CanRunCalculation);
        }

        /// <summary>
        /// Opens up the Beta Value window
        /// </summary>
        public void OpenBetaValues()
        {
            _windowManager.ShowWindow(new BetaValuesViewModel());
        }

        /// <summary>
        /// Opens up the Risk rates window
        /// </summary>
        public void OpenRiskRates()
        {
            _windowManager.ShowWindow(new RiskRatesViewModel());
        }

        /// <summary>
        /// Opens up the Dataset window to enter CDRisk table
        /// </summary>
        public void OpenDateSet()
        {
            _windowManager.ShowWindow(new DateSetViewModel(_events));
        }

        public void OpenAbout()
        {
            _windowManager.ShowWindow(new AboutViewModel());
        }

        /// <summary>
        ///  observer implementation, Used when the database is being restored or calculation is being ran to lock certain controls
        /// </summary>
        /// <param name="message">the message being sent</param>
        public void Handle(string message)
        {
            // The two checks are independent chains, and each message string matches at most one
            // branch. "refreshing"/"refreshed" and "calculating"/"calculated" share the one
            // _preventCalculation flag, so whichever arrives last decides whether the button is
            // enabled.
            if (message.ToLower() == "refreshing")
            {
                _preventCalculation = true;
                this.AddMessage("refreshing", "Missing data table is getting refreshed. Please wait to run calculation.");
                NotifyOfPropertyChange(() => Message);
                NotifyOfPropertyChange(() => CanRunCalculation);
            }
            else if (message.ToLower() == "refreshed")
            {
                _preventCalculation = false;
                RemoveMessage("refreshing");
                NotifyOfPropertyChange(() => Message);
                NotifyOfPropertyChange(() => CanRunCalculation);
            }
            if (message.ToLower() == "calculating")
            {
                _preventCalculation = true;
                this.AddMessage("Calculating", "A Calculation is running, please wait for results before running another calculation");
                NotifyOfPropertyChange(() => Message);
                NotifyOfPropertyChange(() => CanRunCalculation);
            }
            else if(message.ToLower() == "calculated")
            {
                _preventCalculation = false;
                RemoveMessage("Calculating");
                NotifyOfPropertyChange(() => Message);
                NotifyOfPropertyChange(() => CanRunCalculation);
            }
        }
    }
}
