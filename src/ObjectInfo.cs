/*
 * Holds references to an object and its text and star children.
 */
using UnityEngine;

public class ObjectInfo : MonoBehaviour
{
    public GameObject obj;
    public GameObject text;
    public GameObject star;
}
