/*
 * Widget subclasses that only pass the context to their base constructor, adding no behavior, so
 * each acts like the widget it extends.
 */
using Android.Content;
using Android.Widget;

namespace Mobile.Android.CutomUI
{
    public class CheckBoxButton : CheckBox
    {
        public CheckBoxButton(Context context) : base(context) { }
    }

    public class IdButton : Button
    {
        public IdButton(Context context) : base(context) { }
    }

    public class ToggleButtonImages : CompoundButton
    {
        public ToggleButtonImages(Context context) : base(context) { }
    }

    public class VisitItemList : LinearLayout
    {
        public VisitItemList(Context context) : base(context) { }
    }
}
