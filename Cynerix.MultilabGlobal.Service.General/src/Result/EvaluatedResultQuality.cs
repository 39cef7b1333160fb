/*
 * Grades an evaluated result in four quality levels between Undefined (0) and Error (5).
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Result
{
  [Serializable]
  public enum EvaluatedResultQuality
  {
      Undefined,
      QualityOne,
      QualityTwo,
      QualityThree,
      QualityFour,
      Error,
  }
}
