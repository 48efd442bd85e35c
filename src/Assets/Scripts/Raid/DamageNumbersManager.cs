using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DamageNumberUI
{
    /// <summary>
    /// Shows the damage and healing characters take as numbers floating up from them for a moment.
    /// </summary>
    public class DamageNumbersManager : MonoBehaviour
    {
        private struct LiveNumber
        {
            public Text Text;
            public float TimeRemaining;
        }

        // Copied for each number shown; a plain text is made when there is none
        [SerializeField]
        private Text m_numberTemplate = null;

        [SerializeField]
        private float m_lifetimeSeconds = 1.0f;

        // Distance a number rises over its lifetime
        [SerializeField]
        private float m_riseDistance = 0.5f;

        [SerializeField]
        private Color m_damageColour = Color.white;

        [SerializeField]
        private Color m_healColour = new Color(0.3f, 1.0f, 0.3f, 1.0f);

        private readonly List<LiveNumber> m_liveNumbers = new List<LiveNumber>();

        public void ShowDamage(DamageInfo damageInfo, Transform container, Vector3 position)
        {
            if (damageInfo.Amount == 0)
            {
                return;
            }

            Text number = m_numberTemplate != null ? Instantiate(m_numberTemplate) : new GameObject("DamageNumber").AddComponent<Text>();
            number.transform.SetParent(container != null ? container : transform, false);
            number.transform.position = position;
            number.gameObject.SetActive(true);

            bool heal = damageInfo.Type == DamageType.Heal;
            number.text = heal ? "+" + damageInfo.Amount : damageInfo.Amount.ToString();
            number.color = heal ? m_healColour : m_damageColour;

            m_liveNumbers.Add(new LiveNumber { Text = number, TimeRemaining = m_lifetimeSeconds });
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;
            for (int i = m_liveNumbers.Count - 1; i >= 0; i--)
            {
                LiveNumber live = m_liveNumbers[i];
                live.TimeRemaining -= deltaTime;

                if (live.Text == null || live.TimeRemaining <= 0.0f)
                {
                    if (live.Text != null)
                    {
                        Destroy(live.Text.gameObject);
                    }
                    m_liveNumbers.RemoveAt(i);
                    continue;
                }

                float rise = m_lifetimeSeconds > 0.0f ? m_riseDistance * deltaTime / m_lifetimeSeconds : 0.0f;
                live.Text.transform.position += new Vector3(0.0f, rise, 0.0f);
                m_liveNumbers[i] = live;
            }
        }
    }
}
