namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Data shared by the pages of a wizard. Each page, when shown, sets the index of the page
    /// that follows it; -1 makes it the last page.
    /// </summary>
    public class WizardData
    {
        public WizardData()
        {
            NextPageIndex = -1;
        }

        public int NextPageIndex { get; set; }
    }
}
