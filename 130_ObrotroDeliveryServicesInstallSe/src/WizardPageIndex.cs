/*
 * Wizard pages in order, from EditionPage as 0 to FailedPage as 8.
 */
namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public enum WizardPageIndex
    {
        EditionPage,
        EulaPage,
        RolePage,
        SubcomponentsPage,
        RequirementsPage,
        SummaryPage,
        DoWorkPage,
        FinishPage,
        FailedPage
    }
}
