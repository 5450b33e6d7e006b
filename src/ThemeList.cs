/*
 * An empty component: it has no fields and does nothing.
 */
using UnityEngine;

public class ThemeList : MonoBehaviour
{
}
