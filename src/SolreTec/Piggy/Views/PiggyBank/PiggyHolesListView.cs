/*
 * Picks a crack-hole view, preferring one not yet showing, plays its show animation and returns
 * its world position.
 */
using System.Linq;
using SolreTec.Common.Utils;
using UnityEngine;

namespace SolreTec.Piggy.Views.PiggyBank
{
    public class PiggyHolesListView : MonoBehaviour
    {
        [SerializeField] private PiggyHoleView[] _crackHoles;

        public Vector3 ShowCrackHole()
        {
            if (_crackHoles == null || _crackHoles.Length == 0)
            {
                // With no holes assigned, the origin is returned and nothing is animated.
                return Vector3.zero;
            }

            var holeView = _crackHoles.Where(x => !x.IsShowing).RandomElement();
            // If no hidden hole was picked, choose again from every hole.
            if (holeView == null)
            {
                holeView = _crackHoles.RandomElement(false);
            }
            
            holeView.ShowAnimated();
            return holeView.transform.position;
        }
    }
}
