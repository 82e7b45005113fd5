/*
 * Shows the player's class credit count, refreshed every frame, and deactivates its whole object
 * hierarchy on enable when the count is zero.
 */
using UnityEngine;

public class ClassTokenCounter : MonoBehaviour 
{
    [SerializeField] private SpriteText m_counter;
    [SerializeField] private SpriteText m_text;
    [SerializeField] private SpriteRoot m_background;

    private void OnEnable()
    {
        if (Core.Service.Data.GameState.Profile.classCredits == 0)
        {
            gameObject.SetActiveRecursively(false);
        }
    }

    private void Update()
    {
        m_counter.Text = Core.Service.Data.GameState.Profile.classCredits.ToString();
    }
}
