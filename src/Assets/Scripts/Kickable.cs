/*
 * An empty component with no fields or methods; being present on a GameObject is its only effect.
 */
using UnityEngine;

public class Kickable : MonoBehaviour
{
}
