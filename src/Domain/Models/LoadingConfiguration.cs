/*
 * Holds observable loading progress: a title, step counts and a flag, plus a derived percentage.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace dormelia.Domain.Models
{
    public partial class LoadingConfiguration : ObservableObject
    {
        [ObservableProperty]
        private string title = string.Empty;

        [ObservableProperty]
        private int currentStep;

        [ObservableProperty]
        private int totalSteps;

        [ObservableProperty]
        private bool isLoading;

        /// <summary>
        /// Truncates toward zero, so 3 of 8 steps gives 37, not 38; a zero or negative total gives
        /// 0.
        /// </summary>
        public int GetPercentage()
        {
            if (TotalSteps <= 0)
                return 0;

            return (int)(((double)CurrentStep / TotalSteps) * 100);
        }
    }
}
