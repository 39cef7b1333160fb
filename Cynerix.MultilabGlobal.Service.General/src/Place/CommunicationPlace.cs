/*
 * Names communication places A, B, both, or unknown; unknown is value 0.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Place
{
  [Serializable]
  public enum CommunicationPlace
  {
    UnknownCommunicationPlace,
    CommunicationPlaceA,
    CommunicationPlaceB,
    CommunicationPlaceAB
  }
}
