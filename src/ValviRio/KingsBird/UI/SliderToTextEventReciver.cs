using UnityEngine;
using UnityEngine.UI;

namespace ValviRio.KingsBird.UI
{
    [RequireComponent(typeof(Text))]
    public class SliderToTextEventReciver : MonoBehaviour
    {
        private Text text = null;

        // Use this for initialization
        void Start()
        {
            text = GetComponent<Text>();
        }

        public void SetValue(float value)
        {
            // Rounds to a whole number with no decimal point; a value rounding to zero shows as
            // empty text.
            text.text = value.ToString("#.");
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
