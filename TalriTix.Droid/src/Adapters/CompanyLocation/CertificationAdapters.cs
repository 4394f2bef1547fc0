using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using TalriTix.Core;

namespace TalriTix.Droid.Adapters.CompanyLocation
{
    /// <summary>
    /// The certifications a location can take, in sections by initial; a tap picks one.
    /// </summary>
    public class CertificationsAdapter : SectionedListAdapter<Certification>
    {
        public CertificationsAdapter(MasterActivity activity, Dictionary<string, List<Certification>> certifications) : base(activity, certifications)
        {
        }

        public Certification GetCertification(int position)
        {
            return GetItem(position);
        }

        protected override void Bind(ViewHolderItem row, Certification item)
        {
            row.tvLeftIcon.Text = string.Empty;
            // An abbreviation "AB" with name "Name" shows "AB (Name)". Without an abbreviation,
            // only the name is shown.
            row.tvItemName.Text = item.abbreviation != null ? item.abbreviation + " (" + item.name + ")" : item.name;
            row.tvItemInfo.Text = item.type;
        }
    }

    /// <summary>
    /// One section of certifications for a ListView: a row with each one's name.
    /// </summary>
    public class GetCertificationAdapter : TextListAdapter<Certification>
    {
        public GetCertificationAdapter(MasterActivity activity, List<Certification> certifications)
            : base(activity, certifications, c => c.abbreviation != null ? c.abbreviation + " (" + c.name + ")" : c.name, c => c.certificationKey)
        {
        }
    }

    /// <summary>
    /// A ListView of certifications in titled sections: each section's header row, then its adapter's rows;
    /// an item's id is its place among all the certifications.
    /// </summary>
    public class SeparatedListAdapterCertifications : BaseAdapter
    {
        readonly MasterActivity myActivity;
        readonly List<Certification> certifications;
        readonly List<Tuple<string, GetCertificationAdapter>> sections = new List<Tuple<string, GetCertificationAdapter>>();

        public SeparatedListAdapterCertifications(MasterActivity activity, List<Certification> certifications)
        {
            myActivity = activity;
            this.certifications = certifications;
        }

        public void AddSection(string header, GetCertificationAdapter adapter)
        {
            sections.Add(Tuple.Create(header, adapter));
        }

        public override int Count
        {
            // Each section adds one header row ahead of its items.
            get { return sections.Sum(s => s.Item2.Count + 1); }
        }

        // The section of a row, and the row's place in it (-1 for the header).
        Tuple<string, GetCertificationAdapter> Locate(ref int position)
        {
            // Example with sections of 2 and 3 items: row 0 is the first header (-1), and row 2 is
            // index 1 in the first section. Row 3 is the second header, and row 4 is index 0 in
            // the second section. A row past the end returns null.
            foreach (var section in sections)
            {
                if (position <= section.Item2.Count)
                {
                    position--;
                    return section;
                }
                position -= section.Item2.Count + 1;
            }
            return null;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            var section = Locate(ref position);
            return position < 0 ? section.Item1 : section.Item2.GetItem(position);
        }

        public override long GetItemId(int position)
        {
            var section = Locate(ref position);
            // Headers get -1. Other rows get the index of the certification whose key matches the
            // row's id, which is also -1 when no key matches.
            return position < 0 ? -1 : certifications.FindIndex(c => c.certificationKey == section.Item2.GetItemId(position).ToString());
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var section = Locate(ref position);
            if (position >= 0)
            {
                // A null convertView is passed because the recycled view may be a header TextView,
                // which cannot serve as a certification row.
                return section.Item2.GetView(position, null, parent);
            }
            var header = (TextView)myActivity.LayoutInflater.Inflate(Resource.Layout.ViewHolderTitle, parent, false);
            header.Text = section.Item1;
            StylesManager.Instance.Set01_Body2Menu(header);
            return header;
        }
    }
}
