/*
 * Base for models tied to one measurement place. InitializePlace switches the model to a place: it
 * unhooks event handlers for the previous place, stores the new place, then reruns model
 * initialization and hooks handlers for the new place. Derived classes supply the hook and unhook
 * logic through the virtual methods.
 */
using Microsoft.Win32;
using System;
using ServiceGeneral = Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model.Base
{
    public class ModelBaseMeasurement : ModelBase
    {
        ServiceGeneral.Places _place = ServiceGeneral.Places.Undefined;
        
        public ServiceGeneral.Places Place
        {
            get { return _place; }
            set
            {
                if(_place != value)
                {
                    _place = value;
                    OnPropertyChanged("Place");
                }
            }
        }
        
        ServiceGeneral.PlaceInformation _placeInformation;
        public ServiceGeneral.PlaceInformation PlaceInformation
        {
            get { return _placeInformation; }
            set
            {
                // Replacement happens only when nothing is stored yet or the place differs, so a
                // new object for the same place is ignored.
                if (_placeInformation == null || _placeInformation.Place != value.Place)
                {
                    _placeInformation = value;
                    OnPropertyChanged("PlaceInformation");
                }
            }
        }

        public void InitializePlace(ServiceGeneral.Places place)
        {
            // Undefined marks the not-yet-initialized state tested below, so it cannot be chosen
            // as a target.
            if (place == ServiceGeneral.Places.Undefined)
                throw new Exception("Place can not be set to undefined");
            // On the first call no place is set, so uninitialization is skipped and nothing is
            // unhooked.
            if (_place != ServiceGeneral.Places.Undefined)
                PlaceUninitialization(_place);
            Place = place;
            PlaceInitialization(place);
        }

        protected virtual void PlaceInitialization(ServiceGeneral.Places place)
        {
            // InitializeModel already ran in the base constructor; it runs again here on each
            // place switch.
            InitializeModel();
            InitializeEventHandlers(place);
        }

        protected virtual void PlaceUninitialization(ServiceGeneral.Places place)
        {
            UnInitializeEventHandlers(place);
        }

        protected virtual void InitializeEventHandlers(ServiceGeneral.Places place)
        {
        }

        protected virtual void UnInitializeEventHandlers(ServiceGeneral.Places place)
        {
        }
    }
}
