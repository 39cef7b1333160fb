/*
 * Numbers the two languages from 1, so the default value 0 names no language.
 */
namespace Cynerix.MultilabGlobal.Service.General.MultiLanguage
{
  public enum LanguageEnum
  {
      ENG = 1,
      NLD =2,
  }
}
