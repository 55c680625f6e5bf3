/*
 * Switches between menu and in-game panels and shows the stored best score. Player.die reaches it
 * through the static instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public GameObject videoButton;

    public GameObject  menuPanel;
    public GameObject  ingamePanel;

    public Text bestScoreTxt;

    public static UIManager instance;

    void Awake()
    {
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        bestScoreTxt.text = Items.bestScore.ToString();
    }

    public void SetVideoButton(bool status)
    {
        videoButton.SetActive(status);
    }
    /// <summary>
    /// Refreshes the best score text before showing the menu, since a game may have just raised it.
    /// </summary>
    public void SetMenuPanel()
    {
        bestScoreTxt.text = Items.bestScore.ToString();
        ingamePanel.SetActive(false);
        menuPanel.SetActive(true);
    }

    public void SetInGamePanel()
    {
        menuPanel.SetActive(false);
        ingamePanel.SetActive(true);
    }
}
