/*
 * Shows the physical configurations held by the bindings model and runs add, edit and delete on
 * them through the base list view model's hooks. On construction it binds to
 * model.PhysicalConfigurations, flags each configuration that a channel references as Used, and
 * begins an edit session that snapshots the collection in a memento. Cancel rolls the collection
 * back to that snapshot; end edit just drops it. Used entries can be neither edited nor deleted.
 * Add and edit open dialogs through PhysicalDetailsViewSelector, and a confirmed change refreshes
 * the bindings and raises Model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Common.Helpers;
using Cynerix.iM2.Level2.WPF.Common.Memento.Specialized;
using Cynerix.iM2.Level2.PhysicalLayer.Protocols;

namespace Cynerix.iM2.Level2.WPF.Views.Physicals 
{
    public class PhysicalsListViewModel : ListViewModelBase<PhysicalConfiguration> 
    {
        /// <summary>
        /// Set in the constructor and exposed through Model; cleared on dispose.
        /// </summary>
        BindingsModel model;

        /// <summary>
        /// Snapshot taken in OnBeginEdit; null outside an edit session.
        /// </summary>
        PhysicalConfigurationCollectionMemento physicalConfigurationsMemento;

        public PhysicalsListViewModel(BindingsModel model) 
        {
            this.model = model;
            DataSource = model.PhysicalConfigurations;

            // OnCanEdit and OnCanDelete read Used, so it is set before the session starts. It is
            // computed only here, in the constructor.
            UpdateTelegramsUsed();
            BeginEdit();
        }

        void UpdateTelegramsUsed()
        {
            foreach (PhysicalConfiguration physicalConfiguration in DataSource)
            {
                // A configuration is Used when any channel configuration refers to this same
                // object.
                physicalConfiguration.Used = model.ChannelConfigurations.Any(a => a.PhysicalConfiguration == physicalConfiguration);
            }
        }

        protected override void OnEdit(PhysicalConfiguration item) 
        {
            bool? edited = new PhysicalDetailsViewSelector().ResultDetailsViewEdit(this, item);

            if (edited.HasValue && edited == true)
                UpdateDataSourceBindings();
        }

        protected override void OnAdd() 
        {
            Type physicalTypeSelected = null;
            ProtocolId protocolIdSelected = default(ProtocolId);
            // With exactly one option the picker dialog is skipped and the protocol stays
            // default(ProtocolId). Otherwise the option dialog supplies both type and protocol,
            // and a cancel leaves physicalTypeSelected null, so nothing is added.
            if (model.PhysicalOptions.Count == 1)
            {
                physicalTypeSelected = model.PhysicalOptions[0];
            }
            else
            {
                var physicalOptionViewModel = new PhysicalOptionViewModel(model);
                bool? result = Prompt.ShowDialog(new PhysicalOptionView(), physicalOptionViewModel, "Physical Device options", 300, 300, false);
                if (result.HasValue && result.Value)
                {
                    physicalTypeSelected = physicalOptionViewModel.Selected;
                    protocolIdSelected = physicalOptionViewModel.SelectedProtocol;
                }
                physicalOptionViewModel.Dispose();
            }
            if (physicalTypeSelected != null)
            {
                PhysicalConfiguration result;
                bool? added = new PhysicalDetailsViewSelector().ResultDetailsViewAdd(this, physicalTypeSelected, protocolIdSelected, out result);
                if (added.HasValue && added == true)
                {
                    // Only a confirmed add reaches here, when the selector has filled result from
                    // the view model's Physical.
                    DataSource.Add(result);
                    UpdateDataSourceBindings();
                }
            }
        }

        /// <summary>
        /// Delete needs at least one selected unused item and no selected used item. For example,
        /// two unused selected plus one used selected disables it.
        /// </summary>
        protected override bool OnCanDelete()
        {
            return DataSource != null &&
                   DataSource.Count((Func<PhysicalConfiguration, bool>) (i => i.Selected && !i.Used)) > 0 && 
                   DataSource.Count((Func<PhysicalConfiguration, bool>) (i => i.Selected && i.Used)) == 0;
        }

        protected override void OnDelete(PhysicalConfiguration[] itemsToDelete) 
        {
            foreach (var item in itemsToDelete) 
            {
                // Selected is cleared first, so the item no longer counts in OnCanDelete or
                // OnCanEdit.
                item.Selected = false;
                // Items whose tracker state is Added are simply removed from the collection. Other
                // items stay in it and are only marked Deleted through EntityHelper.
                if (item.ChangeTracker.State == Cynerix.iM2.Dal.ObjectState.Added) 
                    DataSource.Remove(item);
                else
                    EntityHelper.MarkEntityAs(item, Cynerix.iM2.Dal.ObjectState.Deleted);
            }
            UpdateDataSourceBindings();
        }

        protected override void UpdateDataSourceBindings() 
        {
            base.UpdateDataSourceBindings();
            // Raising Model makes bindings that go through the Model property re-evaluate.
            OnPropertyChanged("Model");
        }

        /// <summary>
        /// Selected used items are not counted, so one unused plus one used selection still allows
        /// edit.
        /// </summary>
        protected override  bool OnCanEdit()
        {
            // Edit is enabled only for exactly one selected unused link.
            return DataSource != null &&
                   DataSource.Count((Func<PhysicalConfiguration, bool>) (i => i.Selected && !i.Used)) == 1;
        }

        protected override void OnBeginEdit()
        {
            physicalConfigurationsMemento = new PhysicalConfigurationCollectionMemento(model.PhysicalConfigurations);
        }

        protected override void OnCancelEdit()
        {
            // Rolls back first, then DisposeMemento clears the field, so a later cancel or end
            // edit does nothing.
            if (physicalConfigurationsMemento != null) physicalConfigurationsMemento.RollbackChanges();
            DisposeMemento();
        }

        protected override void OnEndEdit()
        {
            DisposeMemento();
        }

        private void DisposeMemento()
        {
            if (physicalConfigurationsMemento != null) 
            {
                physicalConfigurationsMemento.Dispose();
                physicalConfigurationsMemento = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The memento is disposed here without rollback, so pending changes stay in the
            // model's collection.
            base.Dispose(disposing);
            if (disposing)
            {
                DisposeMemento();
                model = null;
            }
        }

        public BindingsModel Model
        {
            get { return model; }
        }
    }
}
