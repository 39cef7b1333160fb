/*
 * Turns up to three optional metadata values into evaluated results, one per supplied value, each
 * tagged with its own evaluation type and a shared Unit. ResolveMetadata adds the results in the
 * fixed order row number, row counter, drops per heat. CreateResult fills the fields common to all
 * of them, with -1 for the timestamp, window and index fields.
 */
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class QuikTapMetadataResolver
    {
        #region Properties
        public List<int> DisplayPositions { get; set; }
        public EvaluationTypeEntity EvaluationTypeRowNr { get; set; }
        public EvaluationTypeEntity EvaluationTypeRowCounter { get; set; }
        public EvaluationTypeEntity EvaluationTypeNrOfDrops { get; set; }
        public Unit Unit { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Null inputs are skipped, so zero to three results come back. For example, rowNr 4,
        /// rowCounter null and nrDropsPerHeat 12 give two results with values 4 and 12. The
        /// evaluation type for each supplied value must be set, since CreateResult reads its name.
        /// </summary>
        public EvaluatedResult[] ResolveMetadata(byte? rowNr, int? rowCounter, short? nrDropsPerHeat)
        {
            List<EvaluatedResult> metadataResult = new List<EvaluatedResult>();

            // Process rowNr
            if (rowNr != null)
            {
                var evalRowNr = CreateResult(EvaluationTypeRowNr);
                evalRowNr.Value = rowNr.Value;
                metadataResult.Add(evalRowNr);
            }

            // Process rowCounter
            if (rowCounter != null)
            {
                var evalRowCounter = CreateResult(EvaluationTypeRowCounter);
                evalRowCounter.Value = rowCounter.Value;
                metadataResult.Add(evalRowCounter);
            }

            // Process nrDropsPerHeat
            if (nrDropsPerHeat != null)
            {
                var evalDropsPerHeat = CreateResult(EvaluationTypeNrOfDrops);
                evalDropsPerHeat.Value = nrDropsPerHeat.Value;
                metadataResult.Add(evalDropsPerHeat);
            }

            return metadataResult.ToArray();
        }

        /// <summary>
        /// Every metadata result is Valid, shows 0 decimals and is not drawn on the graph, and its
        /// ChannelNumber is 0.
        /// </summary>
        private EvaluatedResult CreateResult(EvaluationTypeEntity evaluationTypeEntity)
        {
            var result = new EvaluatedResult();
            result.Name = evaluationTypeEntity.Name;
            result.DisplayName = evaluationTypeEntity.Description;
            result.Unit = Unit;
            result.Timestamp = -1;
            result.WindowHeight = -1;
            result.WindowLength = -1;
            result.ChannelNumber = 0;
            result.EndIndex = -1;
            result.BeginIndex = -1;
            result.Quality = EvaluatedResultQuality.Undefined;
            result.State = ResultState.Valid;
            result.EvaluationType = evaluationTypeEntity;
            result.NumberOfDecimals = 0;
            result.DrawOnGraph = false;
            result.DisplayPosition = GetDisplayPosition(evaluationTypeEntity.EvaluationTypeId);
            return result;
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of the id in DisplayPositions, or
        /// -1 if it is absent. For example, [7, 3] with id 3 gives 1.
        /// </summary>
        private int GetDisplayPosition(int evaluationTypeId)
        {
            if (DisplayPositions.Any(p => p == evaluationTypeId))
            {
                return DisplayPositions.IndexOf(evaluationTypeId);
            }

            return -1;
        }
        #endregion
    }
}
