/*
 * Shows the hero symbol for a class by instantiating its prefab under this object at local origin
 * and unit scale, keeping the previous symbol alive while it hides.
 */
using UnityEngine;
using MelviNex.DataEntities;

public class HeroSymbolDisplay : MonoBehaviour 
{
    [SerializeField] private bool fadeSymbol;

    private HeroSymbol m_currentSymbol;
    private HeroSymbol m_lastSymbol;

    /// <summary>
    /// At most two symbols exist at once: setting A, then B, then C destroys A on the third set. A
    /// null class hides the current symbol and shows none.
    /// </summary>
    public ClassType Class
    {
        set
        {
            if(m_lastSymbol != null)
            {
                Destroy(m_lastSymbol.gameObject);
            }

            m_lastSymbol = m_currentSymbol;

            if(m_lastSymbol != null)
            {
                m_lastSymbol.Hide(fadeSymbol);
            }

            if(value != null)
            {
                m_currentSymbol = Instantiate(AssetManager.GetAsset<HeroSymbol>(value.heroSymbol)) as HeroSymbol;
                m_currentSymbol.transform.parent = transform;
                m_currentSymbol.transform.localPosition = Vector3.zero;
                m_currentSymbol.transform.localScale = Vector3.one;

                if (fadeSymbol)
                {
                    m_currentSymbol.Show();
                }
            }
            else
            {
                m_currentSymbol = null;
            }
        }
    }
}
