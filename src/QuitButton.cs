/*
 * Quits the application when QuitPressed is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitButton : ModernBehaviour
{
    public void QuitPressed()
    {
        Application.Quit();
    }
}
