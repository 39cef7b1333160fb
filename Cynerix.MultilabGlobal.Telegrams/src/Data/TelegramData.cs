/*
 * Holds one TelegramDataPlace per Places value, keyed by place, and fills it from operation
 * arguments. Save accepts only arguments of place-specific types and makes sure that place's entry
 * exists. It then empties the entry's variables or the whole entry, depending on automation and
 * measurement state. Next it refreshes the place name and hands the argument to the entry's own
 * Save. Clone rebuilds a full instance and swaps in a clone of each held entry.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;

namespace Cynerix.MultilabGlobal.Telegrams.Data
{
    public enum StateEnum
    {
        noData,
        statusAvailable,
        evaluationFound,
        calculationsDone,
        sampleAvailable
    }

    public class TelegramData : SerializableDictionary<Places, TelegramDataPlace>, ICloneable
    {
        /// <summary>
        /// Each entry's PlaceID is the enum's integer value plus one, so a place with value 0 gets
        /// PlaceID 1.
        /// </summary>
        public TelegramData()
        {
            foreach (Places place in Enum.GetValues(typeof(Places)))
            {
                this.Add(place, new TelegramDataPlace()
                             {
                                    PlaceID = (((int)place) + 1)
                             });
            }
        }
        public void Save(MlgOperationArgumentBase arg)
        {
            Type type = arg.GetType();
            // IsSubclassOf is strict, so an argument whose type is exactly
            // MlgOperationArgumentPlaceBase, or an unrelated type, is ignored without error.
            if (type.IsSubclassOf(typeof(MlgOperationArgumentPlaceBase)))
            {
                Places place = (arg as MlgOperationArgumentPlaceBase).Place;

                //add the current place if it is not there
                if (!ContainsKey(place))
                {
                    this.Add(place, new TelegramDataPlace()
                    {
                        PlaceID = (((int)place) + 1)
                    });
                }

                MlgOperationArgumentMeasurement measurement = arg as MlgOperationArgumentMeasurement;

                MlgOperationArgumentAutomationData automation = arg as MlgOperationArgumentAutomationData;


                // With the green signal off and the place not starting or ready to measure, its
                // variables are emptied, creating the list first if it is null.
                if ((automation != null) && (automation.Green == OnOffState.Off))
                {
                    if ((this[place].LastKnownState != MeasurementState.StartMeasuring && this[place].LastKnownState != MeasurementState.ReadyToMeasure))
                    {
                        if (this[place].Variables == null)
                        {
                            this[place].Variables = new System.Collections.Generic.List<ResultBase>();
                        }
                        this[place].Variables.Clear();
                    }
                }

                // ReadyToMeasure (a new measurement's start, before its application info and heat
                // number) clears the place before the argument is saved, so the new measurement
                // keeps only its own data.
                if ((measurement != null) && measurement.State == MeasurementState.ReadyToMeasure)
                {
                    this[place].Clear();
                }

                try
                {
                    // If the configuration lookup throws, the enum member's name is used as the
                    // place name instead.
                    this[place].PlaceName = SystemConfigurator.Instance.GetCurrentPlaceInformation(place).PlaceName;
                }
                catch
                {
                    this[place].PlaceName = place.ToString();
                }

                // This runs after any clearing above, so the new argument is never wiped by it.
                this[place].Save(arg as MlgOperationArgumentPlaceBase);
            }
        }

        public void Clear(Places place)
        {
            this[place].Clear();
        }

        public void Clear()
        {
            foreach (TelegramDataPlace telegramData in this.Values)
            {
                telegramData.Clear();
            }
        }
        
        public object Clone()
        {
            // The new instance already holds fresh entries for every place, so any place missing
            // here keeps an empty entry in the clone.
            TelegramData retVal = new TelegramData();

            // copy all Data to the Clone object
            foreach (Places key in this.Keys)
            {
                retVal[key] = this[key].Clone() as TelegramDataPlace;
            }

            return retVal;
        }
    }
}
