/*
 * Two public handlers with empty bodies; calling either does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class overPersonBase : MonoBehaviour
{
    public void playRunOver()  {
    }
    public void playKneelOver()  {
    }
}
