// Stand-in for the outside DynamicAccess library (not served by any registry): only the
// DA_TypeDescriptionProvider that the settings classes name in their TypeDescriptionProvider
// attribute. It hands type descriptions to the framework's reflection provider.
using System.ComponentModel;

namespace DynamicAccess.ComponentModel
{
    public class DA_TypeDescriptionProvider : TypeDescriptionProvider
    {
        public DA_TypeDescriptionProvider()
            : base(TypeDescriptor.GetProvider(typeof(object)))
        {
        }
    }
}
