/*
 * A Xamarin.Forms view whose only member is a bindable ad unit id string, defaulting to empty. It
 * has no drawing or behavior of its own.
 */
using Xamarin.Forms;

namespace TvPlay001.Controles
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class AdmobControl : View
    {
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(
           propertyName: nameof(AdUnitId),
           returnType: typeof(string),
           declaringType: typeof(AdmobControl),
           defaultValue: "");

        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }
    }
}
