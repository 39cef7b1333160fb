/*
 * Holds an application's display settings: the ordered display values, the evaluation type links
 * with their decimal counts, and min/max ranges for temperature, Y and EMF, most of them calling
 * OnPropertyChanged on set. MergeDisplaySettingsIntoEvaluationLinks builds one link list for a
 * given application from three sources in turn. Links of other applications are carried over from
 * the current set, DisplayValues decide which types get a display sequence, and EvaluationTypeList
 * then sets the decimals and adds any type still missing. The merge never reads the backup lists.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Class containing display values for several evaluation types in the application settings
    /// </summary>
    [KnownType(typeof(DisplayVariableType))]
    public class ModelApplicationDisplay : DataEntityBase
    {
        /// <summary>
        /// Gets or sets DisplayValues
        /// </summary>
        public List<DisplayVariableType> DisplayValues
        {
            get
            {
                return this._displayValues;
            }

            set
            {
                this._displayValues = value;
                // OnPropertyChanged runs on every assignment, without comparing old and new list.
                // Adding to or removing from the existing list does not go through this setter.
                this.OnPropertyChanged("DisplayValues");
            }
        }

        /// <summary>
        /// Gets or sets the backup display values.
        /// </summary>
        /// <value>
        /// The backup display values.
        /// </value>
        public List<DisplayVariableType> BackupDisplayValues { get; set; }

        /// <summary>
        /// Gets or sets EvaluationTypeList
        /// </summary>
        public ObservableCollection<EvaluationLink> EvaluationTypeList
        {
            get
            {
                return this._evaluationTypeList;
            }

            set
            {
                this._evaluationTypeList = value;
                this.OnPropertyChanged("EvaluationTypeList");
            }
        }

        /// <summary>
        /// Gets or sets EvaluationTypeList
        /// </summary>
        public List<EvaluationLink> BackupEvaluationTypeList { get; set; }

        /// <summary>
        /// Gets or sets TempMax
        /// </summary>
        public double TempMax
        {
            get
            {
                return this._tempMax;
            }

            set
            {
                this._tempMax = value;
                this.OnPropertyChanged("TempMax");
            }
        }

        /// <summary>
        /// Gets or sets TempMin
        /// </summary>
        public double TempMin
        {
            get
            {
                return this._tempMin;
            }

            set
            {
                this._tempMin = value;
                this.OnPropertyChanged("TempMin");
            }
        }

        /// <summary>
        /// Gets or sets YMax
        /// </summary>
        public double YMax
        {
            get
            {
                return this._yMax;
            }

            set
            {
                this._yMax = value;
                this.OnPropertyChanged("YMax");
            }
        }

        /// <summary>
        /// Gets or sets YMin
        /// </summary>
        public double YMin
        {
            get
            {
                return this._yMin;
            }

            set
            {
                this._yMin = value;
                this.OnPropertyChanged("YMin");
            }
        }
        
        /// <summary>
        /// Gets or sets EMFMax
        /// </summary>
        public double EMFMax
        {
            get
            {
                return this._emfMax;
            }

            set
            {
                this._emfMax = value;
                this.OnPropertyChanged("EMFMax");
            }
        }

        /// <summary>
        /// Gets or sets EMFMin
        /// </summary>
        public double EMFMin
        {
            get
            {
                return this._emfMin;
            }

            set
            {
                this._emfMin = value;
                this.OnPropertyChanged("EMFMin");
            }
        }
        
        /// <summary>
        /// Backing fields for the notifying properties; the two backup lists are auto properties
        /// and raise nothing on set.
        /// </summary>
        private List<DisplayVariableType> _displayValues;
        private ObservableCollection<EvaluationLink> _evaluationTypeList;
        private double _tempMax;
        private double _tempMin;
        private double _yMax;
        private double _yMin;
        private double _emfMax;
        private double _emfMin;

        /// <summary>
        /// Merges the display settings into evaluation links.
        /// </summary>
        /// <param name="currentSet">The current set.</param>
        /// <param name="applicationId">The application id.</param>
        /// <returns>A valid Evaluationlink list</returns>
        public List<EvaluationLink> MergeDisplaySettingsIntoEvaluationLinks(List<EvaluationLink> currentSet, int applicationId)
        {
            // Links copied in from currentSet are the same objects, so a later change to their
            // NumberOfDecimals also shows in the caller's currentSet.
            List<EvaluationLink> NewEvaluationLinks = new List<EvaluationLink>();

            foreach (EvaluationLink link in currentSet)
            {
                // Links of applicationId are dropped here and rebuilt below, so a type of this
                // application that is absent from DisplayValues comes back only if
                // EvaluationTypeList lists it.
                if (link.ApplicationTypeId != applicationId)
                {
                    NewEvaluationLinks.Add(link);
                }
            }

            // count is the display sequence. It only advances when an entry is not a duplicate.
            int count = 0;

            // DisplayValues, currentSet and EvaluationTypeList must all be non-null; this loop
            // throws on a null DisplayValues.
            foreach (var displayIntNameValue in this.DisplayValues)
            {
                EvaluationLink link = new EvaluationLink
                {
                    ApplicationTypeId = applicationId,
                    EvaluationTypeId = displayIntNameValue.ID,
                    DisplaySequenceId = count
                };

                // At this point the list holds only other applications' links plus links made
                // earlier in this loop, so the check catches an ID repeated within DisplayValues
                // and keeps only its first occurrence.
                if (NewEvaluationLinks.Find(l => l.ApplicationTypeId == link.ApplicationTypeId && l.EvaluationTypeId == link.EvaluationTypeId) == null)
                {
                    // An ID of -1 gets no link but still reaches count++, so it uses up a sequence
                    // number.
                    if (link.EvaluationTypeId != -1)
                    {
                        // Decimals come from this application's old link when one exists, else 0;
                        // the EvaluationTypeList pass below may overwrite them.
                        var LocalLink = currentSet.FirstOrDefault(l => l.ApplicationTypeId == link.ApplicationTypeId && l.EvaluationTypeId == link.EvaluationTypeId);
                        if (LocalLink == null)
                        {
                            LocalLink = new EvaluationLink
                            {
                                NumberOfDecimals = 0
                            };
                        }

                        link.NumberOfDecimals = LocalLink.NumberOfDecimals;
                        NewEvaluationLinks.Add(link);
                    }

                    // Example: IDs 5, -1, 5, 7 give 5 sequence 0, no link for -1 (count moves to
                    // 2), skip the second 5 without advancing, and give 7 sequence 2.
                    count++;
                }
            }

            /*write the decimals for each value*/
            this.EvaluationTypeList.ToList().ForEach(
                e =>
                {
                    // Second pass, whose decimals win. Each match uses the entry's own evaluation
                    // and application IDs, so an entry of another application can change that
                    // application's carried-over link.
                    var linktosetTran = NewEvaluationLinks.ToList().FirstOrDefault(n => n.EvaluationTypeId == e.EvaluationTypeId && n.ApplicationTypeId == e.ApplicationTypeId);
                    if (linktosetTran != null)
                    {
                        linktosetTran.NumberOfDecimals = e.NumberOfDecimals;
                    }
                    else
                    {
                        // A type that DisplayValues did not place is still added, with
                        // DisplaySequenceId -1. It is filed under applicationId even when the
                        // entry's own ApplicationTypeId differs.
                        linktosetTran = new EvaluationLink
                        {
                            ApplicationTypeId = applicationId,
                            EvaluationTypeId = e.EvaluationTypeId,
                            DisplaySequenceId = -1,
                            NumberOfDecimals = e.NumberOfDecimals
                        };

                        NewEvaluationLinks.Add(linktosetTran);
                    }
                });
            // Result order: other applications' links, then displayed links in sequence order,
            // then the -1 links in EvaluationTypeList order.
            return NewEvaluationLinks;
        }
    }
}
