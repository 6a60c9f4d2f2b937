/*
 * Publishes this object's transform to the model under "WinResultAnchor".
 */
using org.ElvoMex.Core.Settings;
using UnityEngine;

namespace SolreTec.Piggy.Views.PiggyBank
{
    public class WinResultAnchor : MonoBehaviour
    {
        void Start()
        {
            Model.Set("WinResultAnchor", transform);
        }
    }
}
