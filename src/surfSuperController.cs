/*
 * Surf super attack using the inherited periodic whole-map damage and lifetime unchanged.
 */
using UnityEngine;

public class surfSuperController : superAttackBaseController
{
}
