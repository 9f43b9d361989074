/*
 * Length of a refresh token's life in six calendar units, all zero by default.
 */
namespace SYSATIX.AUTH.Core.OM
{
    public class Period
    {
        /// <summary>
        /// With every unit left at zero, CreateRefreshToken sets the expiry to the moment of
        /// creation.
        /// </summary>
        public Period()
        {
            this.Years = 0;
            this.Months = 0;
            this.Days = 0;
            this.Hours = 0;
            this.Minutes = 0;
            this.Seconds = 0;
        }

        public int Years { get; set; }
        public int Months { get; set; }
        public int Days { get; set; }
        public int Hours { get; set; }
        public int Minutes { get; set; }
        public int Seconds { get; set; }
    }
}
