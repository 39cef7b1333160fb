/*
 * Generic list view model with lazily created Add, Edit and Delete commands over an observable
 * DataSource; subclasses override the On* hooks to do the actual work. Selection is read through
 * dynamic dispatch on each item's Selected member, so every item must expose a boolean Selected at
 * runtime. Edit needs exactly one selected item and passes it on. Delete needs at least one
 * selected item, asks for confirmation, then passes the selected items as an array.
 */
namespace Cynerix.iM2.Level2.WPF.Common
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    public abstract class ListViewModelBase<T> : ViewModelBase
    {
        private ObservableCollection<T> dataSource;
        private ICommand addCommand;
        private ICommand editCommand;
        private ICommand deleteCommand;
        /// <summary>
        /// Subclasses override this to hide the edit UI; the base always shows it.
        /// </summary>
        public virtual Visibility EditCommandVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }
        public ICommand AddCommand
        {
            get
            {
                // Built once on first access and cached, so bindings share one instance until
                // Dispose clears it.
                if (this.addCommand == null)
                {
                    this.addCommand = new RelayCommand(
                        () => this.OnAdd(),
                        () => this.OnCanAdd());
                }
                return this.addCommand;
            }
        }
        protected virtual void OnAdd()
        {
        }
        protected virtual bool OnCanAdd()
        {
            return true;
        }
        public ICommand EditCommand
        {
            get
            {
                if (this.editCommand == null)
                {
                    // First throws InvalidOperationException if no item is selected, so execution
                    // depends on OnCanEdit having reported exactly one.
                    this.editCommand = new RelayCommand(
                        () => this.OnEdit(this.dataSource.First(i => ((dynamic)i).Selected)),
                        () => this.OnCanEdit());
                }
                return this.editCommand;
            }
        }
        protected virtual void OnEdit(T item)
        {
        }
        protected virtual bool OnCanEdit()
        {
            if(this.dataSource != null)
            {
                // Example: two selected items give a count of 2, which disables editing.
                if (this.dataSource.Count(i => ((dynamic)i).Selected) == 1)
                {
                    return true;
                }
            }
            return false;
        }
        public ICommand DeleteCommand
        {
            get
            {
                if (this.deleteCommand == null)
                {
                    this.deleteCommand = new RelayCommand(
                        () =>
                        {
                            var result = MessageBox.Show(
                                "Are you sure you want to delete the selected items? Press Yes to confirm, or No to cancel.",
                                "Action required",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question);
                            // Any answer other than Yes returns before OnDelete runs.
                            if (result != MessageBoxResult.Yes)
                            {
                                return;
                            }
                            // ToArray takes a snapshot, so OnDelete can remove items from
                            // DataSource without changing the sequence being enumerated.
                            this.OnDelete(this.dataSource.Where(i => ((dynamic)i).Selected).ToArray());
                        },
                        () => this.OnCanDelete());
                }
                return this.deleteCommand;
            }

        }
        protected virtual void OnDelete(T[] itemsToDelete)
        {
        }
        protected virtual bool OnCanDelete()
        {
            if (this.dataSource != null)
            {
                if (this.dataSource.Count(i => ((dynamic)i).Selected) > 0)
                {
                    return true;
                }
            }
            return false;
        }
        public ObservableCollection<T> DataSource
        {
            get
            {
                return this.dataSource;
            }
            set
            {
                this.dataSource = value;
                this.OnPropertyChanged("DataSource");
            }
        }

        protected virtual void UpdateDataSourceBindings()
        {
            // Assigns a temporary copy and then the original back, raising the DataSource change
            // twice so bound views re-read the collection even though the final reference is
            // unchanged.
            var dataSource = this.DataSource;
            this.DataSource = new ObservableCollection<T>(dataSource);
            this.DataSource = dataSource;
        }

        protected override void Dispose(bool disposing)
        {
            // Only a disposing call clears the cached commands; base cleanup runs in both cases.
            if (disposing)
            {
                this.addCommand = null;
                this.editCommand = null;
                this.deleteCommand = null;
            }
            base.Dispose(disposing);
        }
    }
}
