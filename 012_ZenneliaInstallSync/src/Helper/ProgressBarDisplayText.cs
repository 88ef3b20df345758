/*
 * Chooses whether a progress bar shows a percentage or custom text.
 */
namespace Zennelia.InstallSync.Helper
{
  public enum ProgressBarDisplayText
  {
    Percentage = 0,
    CustomText = 1,
  }
}
