/*
 * Start is empty, so attaching this component changes nothing in the scene.
 */
using UnityEngine;

public class ItemViewGridMaker : MonoBehaviour
{
    void Start()
    {
    }
}
