/*
 * Switches the multiplayer menu among three panels (main, server browser and server create),
 * keeping one of them active at a time. Awake sets up localisation, shows the main panel and
 * caches the menu manager. Each public switch method then toggles the three panels and calls
 * clickPlay on that manager when one was found. The browser switch also refills the server list.
 */
using UnityEngine;

public class MultiplayerUIManager : MonoBehaviour
{
    public GameObject multiplayerUiPanelMain;
    public GameObject multiplayerUiPanelServerBrowser;
    public GameObject multiplayerUiPanelServerCreate;
    public ServerListUI serverListUi;

    MenuManager menuManager;

    void Awake()
    {
        LocalisationManager.Initialise(gameObject);

        multiplayerUiPanelMain.SetActive(true);
        multiplayerUiPanelServerBrowser.SetActive(false);
        multiplayerUiPanelServerCreate.SetActive(false);

        menuManager = ObjectFinder.GetMenuManager();
    }

    public void ActivateMainMultiplayerScreen()
    {
        multiplayerUiPanelMain.SetActive(true);
        multiplayerUiPanelServerBrowser.SetActive(false);
        multiplayerUiPanelServerCreate.SetActive(false);

        // The cached reference can be null, so every switch method checks it before calling
        // clickPlay.
        if (menuManager != null)
        {
            menuManager.clickPlay();
        }
    }

    public void ActivateServerBrowserScreen()
    {
        multiplayerUiPanelMain.SetActive(false);
        multiplayerUiPanelServerBrowser.SetActive(true);
        multiplayerUiPanelServerCreate.SetActive(false);

        if (menuManager != null)
        {
            menuManager.clickPlay();
        }
        serverListUi.PopulateServerList();
    }

    public void ActivateServerCreateScreen()
    {
        multiplayerUiPanelMain.SetActive(false);
        multiplayerUiPanelServerBrowser.SetActive(false);
        multiplayerUiPanelServerCreate.SetActive(true);

        if (menuManager != null)
        {
            menuManager.clickPlay();
        }
    }
}
