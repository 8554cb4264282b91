/*
 * Wraps a shadow deny list and exposes its display values joined by semicolons. The constructor's
 * cast throws InvalidCastException if the argument is not a ShadowDenyList.
 */
using System.Linq;
using System.Text;

namespace Obrotro.ShadowPolicyUI
{
    public class ShadowDenyUsersViewModel
    {
        private readonly Obrotro.ICAPolicies.ShadowDenyList _dataObject;

        public ShadowDenyUsersViewModel(object dataObject)
        {
            _dataObject = (Obrotro.ICAPolicies.ShadowDenyList)dataObject;
        }

        public string FormattedDenyUserList
        {
            get
            {
                StringBuilder sbUsers = new StringBuilder();
                // count holds how many items follow the current one, so no trailing ';' is
                // written: ["x","y"] gives "x;y", one item gives just that item, and none gives
                // "".
                int count = _dataObject.DisplayValues.Count - 1;
                foreach (string user in _dataObject.DisplayValues)
                {
                    sbUsers.Append(user);
                    if (count > 0)
                    {
                        sbUsers.Append(";");
                    }
                    count--;
                }
                return sbUsers.ToString();
            }

        }
    }
}
