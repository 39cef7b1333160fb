/*
 * Builds objects from DataTable rows by reflection, copying each cell into the public property
 * whose name matches its column. All three methods apply the same rule to each property: DBNull
 * cells are skipped, and a double property given a cell of another type gets that cell's text
 * parsed. The list and dictionary methods also convert cells for nullable properties to the
 * underlying type. Properties without a matching column keep their default values, and any
 * exception while setting a property ends the whole call after logging it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using Cynerix.MultilabGlobal.CustomCollections; 
using Cynerix.iM2.Logging;
namespace Cynerix.MultilabGlobal.Service.DataEngine.Map
{
    public class Mapper
    {
        /// <summary>
        /// Returns one new T per row, in row order, so T needs a public parameterless constructor.
        /// An empty table yields an empty list, but a failure on any property of any row discards
        /// the rows already mapped and returns null.
        /// </summary>
        public List<T> MapDataTableToList<T>(DataTable dataTable)
        {
            List<T> resultList = new List<T>();
            Type myObjectType = typeof(T);
            PropertyInfo[] properties = myObjectType.GetProperties();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Object typeInstance = Activator.CreateInstance(myObjectType);
                foreach (PropertyInfo property in properties)
                {
                    try
                    {
                        if (dataTable.Columns.Contains(property.Name))
                        {
                            Object dataRowValue = dataRow[property.Name];
                            if (dataRowValue != DBNull.Value)
                            {
                                // Example: a long cell holding 5, bound for an int? property,
                                // becomes the int 5 here, because SetValue would not convert long
                                // to int by itself.
                                if (Nullable.GetUnderlyingType(property.PropertyType) != null)
                                {
                                    dataRowValue = Convert.ChangeType(dataRowValue, Nullable.GetUnderlyingType(property.PropertyType));
                                }
                                // The test uses the raw cell's runtime type, not the converted
                                // value, and only fires for a plain double property: a decimal
                                // cell 12.5 becomes the text "12.5" and is parsed to 12.5. A
                                // double? property never takes this branch.
                                if (!dataRow[property.Name].GetType().Equals(property.PropertyType) && property.PropertyType.Equals(typeof(double)))
                                {
                                    double value = double.Parse(dataRow[property.Name].ToString());
                                    property.SetValue(typeInstance, value, null);
                                }
                                else
                                {
                                    property.SetValue(typeInstance, dataRowValue, null);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(property.Name + ": " + ex.ToString());
                        MlgLogger.Instance.WriteLogEntryAssync(ex, " MapDataTableToList<T>(DataTable dataTable) ", System.Diagnostics.TraceEventType.Error, PriorityFilter.Low);
                        return null;
                    }
                }
                T myType = (T)typeInstance;
                resultList.Add(myType);
            }

            return resultList;
        }

        /// <summary>
        /// Maps rows as MapDataTableToList does, but stores each object under a key read from the
        /// row's keyPropertyName cell. That name must also be a property of V, since only V's
        /// properties are scanned.
        /// </summary>
        public SerializableDictionary<K, V> MapDataTableToDictionary<K, V>(DataTable dataTable, String keyPropertyName)
        {
            SerializableDictionary<K, V> resultList = new SerializableDictionary<K, V>();
            Type myObjectType = typeof(V);
            PropertyInfo[] properties = myObjectType.GetProperties();

            Type myKeyObjectType = typeof(K);
            foreach (DataRow dataRow in dataTable.Rows)
            {
                Object typeInstance = Activator.CreateInstance(myObjectType);
                // This instance is the row's key when the key column is missing or DBNull, so K
                // must be creatable by Activator.CreateInstance.
                Object myKeyTypeInstance = Activator.CreateInstance(myKeyObjectType);

                foreach (PropertyInfo property in properties)
                {
                    try
                    {
                        if (dataTable.Columns.Contains(property.Name))
                        {
                            Object dataRowValue = dataRow[property.Name];
                            if (dataRowValue != DBNull.Value)
                            {
                                if (Nullable.GetUnderlyingType(property.PropertyType) != null)
                                {
                                    dataRowValue = Convert.ChangeType(dataRowValue, Nullable.GetUnderlyingType(property.PropertyType));
                                }
                                if (!dataRow[property.Name].GetType().Equals(property.PropertyType) && property.PropertyType.Equals(typeof(double)))
                                {
                                    double value = double.Parse(dataRow[property.Name].ToString());
                                    property.SetValue(typeInstance, value, null);
                                }
                                else
                                {
                                    property.SetValue(typeInstance, dataRowValue, null);
                                }

                                // The key is the cell value after any nullable conversion, not the
                                // double parsed above, so it must already be castable to K.
                                if (property.Name.Equals(keyPropertyName))
                                {
                                    myKeyTypeInstance = dataRowValue;
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(property.Name + ": " + ex.ToString());
                        MlgLogger.Instance.WriteLogEntryAssync(ex, " MapDataTableToDictionary<K, V>(DataTable dataTable, String keyPropertyName) ", System.Diagnostics.TraceEventType.Error, PriorityFilter.Low);
                        return null;
                    }
                }
                V myType = (V)typeInstance;
                // The cast runs outside the try, so a key of the wrong type throws to the caller
                // instead of returning null.
                resultList.Add((K)myKeyTypeInstance, myType);
            }

            return resultList;
        }



        /// <summary>
        /// Maps only the first row into a new T and ignores any further rows. Rows[0] is read
        /// outside the try, so an empty table throws to the caller rather than returning default.
        /// </summary>
        public T MapDataRowToObject<T>(DataTable datatable)
        {
            Type myObjectType = typeof(T);
            PropertyInfo[] properties = myObjectType.GetProperties();
            DataRow dataRow = datatable.Rows[0];

            Object typeInstance = Activator.CreateInstance(myObjectType);
            foreach (PropertyInfo property in properties)
            {
                try
                {
                    if (datatable.Columns.Contains(property.Name))
                    {
                        Object dataRowValue = dataRow[property.Name];
                        if (dataRowValue != DBNull.Value)
                        {
                            // This method has no nullable conversion step, so the cell value is
                            // set as it is unless the target is a plain double.
                            if (!dataRow[property.Name].GetType().Equals(property.PropertyType)
                                && property.PropertyType.Equals(typeof(double)))
                            {
                                double value = double.Parse(dataRow[property.Name].ToString());
                                property.SetValue(typeInstance, value, null);
                            }
                            else
                            {

                                property.SetValue(typeInstance, dataRowValue, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(property.Name + ": " + ex.ToString());
                    MlgLogger.Instance.WriteLogEntryAssync(ex, " MapDataRowToObject<T>(DataTable datatable) ", System.Diagnostics.TraceEventType.Error, PriorityFilter.Low);
                    // For a reference type T this is null, and for a value type T it is that
                    // type's default value.
                    return default(T);
                }
            }
            return (T)typeInstance;
        }
    }
}
