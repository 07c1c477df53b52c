/*
 * Feeds a drop-down from a list of insurers: Count and the indexer read the list as given, the
 * item id is simply the position, and GetView fills one TextView per call.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Mobile.BLL.Common.BusinessObjects;

namespace Mobile.Android.Adapters
{
    /// <summary>
    /// Each insurer's name, or the prompt for the empty-id placeholder.
    /// </summary>
    public class AddInsuranceDropDownListAdapter : BaseAdapter<RetailInsuranceInfo>
    {
        readonly Context _context;
        readonly List<RetailInsuranceInfo> _insuranceList;

        public AddInsuranceDropDownListAdapter(Context context, List<RetailInsuranceInfo> insuranceList)
        {
            _context = context;
            _insuranceList = insuranceList;
        }

        public override RetailInsuranceInfo this[int position] => _insuranceList[position];

        public override int Count => _insuranceList.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled view is reused only when it is a TextView; otherwise a new one is made
            // with the platform's text1 id.
            var view = convertView as TextView ?? new TextView(_context) { Id = global::Android.Resource.Id.Text1 };
            var insurance = _insuranceList[position];
            // Whitespace-only ids count as empty too, so such an entry shows the prompt even if it
            // has a name.
            view.Text = string.IsNullOrWhiteSpace(insurance.InsuranceId) ? _context.GetString(Resource.String.prompt_select_insurance) : insurance.InsuranceName;
            return view;
        }
    }
}
