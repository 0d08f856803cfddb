namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Document properties of a <see cref="ModelViewUC"/>; created by the control when its template
    /// is applied and exposed as <see cref="ModelViewUC.ModelViewPropertiesHelper"/>.
    /// </summary>
    public class ModelViewPropertiesHelper
    {
        public ModelViewPropertiesHelper(ModelViewUC modelView)
        {
        }
    }
}
