/*
 * Outcome levels; Okay is declared first, so it is the default 0.
 */
namespace Zennelia.InstallSync
{
  public enum Result { Okay, Error, Fatal, Warning }
}
