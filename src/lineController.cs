/*
 * Maps the inspector value lineDirect to a turn sign: 0 gives 1, and any other value gives -1.
 */
using UnityEngine;

public class lineController : MonoBehaviour
{
    public int lineDirect;


    public int getLineDirect()
    {
        if (this.lineDirect == 0)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }
}
