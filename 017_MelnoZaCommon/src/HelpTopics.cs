/*
 * Holds help page file names as constants, so callers open a topic by constant rather than by a
 * literal page string.
 */
namespace MelnoZa.Common
{
	public static class HelpTopics
	{
		public const string LegalStatement = "licenceagreement.htm";

		public const string DetailsDialog = "detailsdialog.htm";

		public const string UserDetailsDialog = "userdetailsdialog.htm";

		public const string CylinderBalanceWizard = "cylinder_balance_wizard.htm";

		/// <summary>
		/// The propshaft topics cover mounting the sensors, trimming the hose clamp and working out
		/// the balance weight, with PropshaftHome as their entry page.
		/// </summary>
		public const string PropshaftAccelerometerMounting = "mounting_the_accelerometer.htm";

		public const string PropshaftOptoMounting = "connecting_mounting_the_optical.htm";

		public const string PropshaftHome = "propshaftbalancinggm.htm";

		public const string PropshaftTrimmingHoseClamp = "trimming_the_hose_clamp.htm";

		public const string PropshaftDetermineBalanceWeight = "determining_balancing_weight.htm";

		/// <summary>
		/// Unlike the other topics, this page ends in .html rather than .htm.
		/// </summary>
		public const string NvhHelpIntroduction = "2-0-introduction.html";
	}
}
