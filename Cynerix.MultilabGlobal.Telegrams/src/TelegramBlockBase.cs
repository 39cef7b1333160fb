using System;
using System.Xml.Serialization;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Basisklasse für jede Art von Telegramm Block
    /// </summary>
    [Serializable]
    [XmlInclude(typeof (CalculatedBlock))]
    [XmlInclude(typeof (CalculatedTypeBlock))]
    [XmlInclude(typeof (ControlCharBlock))]
    [XmlInclude(typeof (ErrorBlock))]
    [XmlInclude(typeof (EvaluatedBlock))]
    [XmlInclude(typeof (EvaluatedTypeBlock))]
    [XmlInclude(typeof (EvaluationBlock))]
    [XmlInclude(typeof (HeatNumberBlock))]
    [XmlInclude(typeof (MeasurementTimeBlock))]
    [XmlInclude(typeof (PlaceIDBlock))]
    [XmlInclude(typeof (PlaceNameBlock))]
    [XmlInclude(typeof (ProbeTypeBlock))]
    [XmlInclude(typeof (ResistanceBlock))]
    [XmlInclude(typeof (ResultBlock))]
    [XmlInclude(typeof (ResultTypeBlock))]
    [XmlInclude(typeof (SendTimeBlock))]
    [XmlInclude(typeof (StatusBlock))]
    [XmlInclude(typeof (TextBlock))]
    [XmlInclude(typeof (WhenBlock))]
    [XmlInclude(typeof (SampleBlock))]
    [XmlInclude(typeof (SampleIndexBlock))]
    [XmlInclude(typeof (SamplesBlock))]
    [XmlInclude(typeof (BathLevelEmfInfoBlock))]
    public abstract class TelegramBlockBase : EditableBase, ITelegram
    {
        /// <summary>
        /// Erzeugt die entsprechenden Bytes des Blocks zurück
        /// </summary>
        /// <param name="data">Enthält die zu verwendenden Daten, die nur in den abgeleiteten Implementierungen 
        /// interpretiert werden, <see cref="TelegramDataPlace"/></param>
        /// <returns>Gibt die entsprechenden Bytes zurück</returns>
        public abstract byte[] GetBytes(TelegramDataPlace data);

        /// <summary>
        /// Erhalte den Typ den Blocks.
        /// </summary>
        [XmlIgnore]
        public abstract TelegramBlockTypes TypeId { get; }

        /// <summary>
        /// Initialisiert die Klasse <see cref="TelegramBlockBase"/>.
        /// </summary>
        protected TelegramBlockBase()
        {
        }

        /// <summary>
        /// Abgeleitete Klassen können hiermit einen Hinweis geben, welche Typen ihr zugeordnet werden können.
        /// </summary>
        /// <returns>Gibt die Liste der Typen zurück. Standardmäßig wird ein Array mit einem einzigen leeren 
        /// Eintrag zurückgegeben.</returns>
        public virtual Type[] GetAdvicedFormatters()
        {
            // The default is one null entry, not an empty array. IsAdvicedFormatter skips null
            // entries, so a block that does not override this method advises no type.
            return new Type[1];
        }

        /// <summary>
        /// Prüft ob der gegebene Typ ein beratenen Typ ist.
        /// </summary>
        /// <param name="toTest">The toTest<see cref="Type"/></param>
        /// <returns>Gibt true zurück wenn der gegebene Typ ein beratener ist, ansonsten false</returns>
        public virtual bool IsAdvicedFormatter(Type toTest)
        {
            // Overrides may return null (StatusBlock does), so the result is checked before
            // looping.
            Type[] ls = this.GetAdvicedFormatters();
            if (ls != null)
            {
                foreach (Type t in ls)
                {
                    // Null entries are skipped. IsAssignableFrom makes types derived from an
                    // advised type count as advised too. For example, if Stream is advised,
                    // FileStream matches.
                    if (t != null && t.IsAssignableFrom(toTest))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gibt für dieses TelegramBlockBase eine Standarddarstellung oder eine ggfs. überschriebene aus
        /// </summary>
        /// <returns>The ToString value</returns>
        public override string ToString()
        {
            // Falls back to the enum member name of TypeId, so a derived class that does not
            // override this method shows an unlocalized name.
            return this.TypeId.ToString();
        }
    }
}
