/*
 * Declares an empty MonoBehaviour component with no fields or behavior.
 */
using UnityEngine;
using UnityEngine.Events;

public class TestShit : MonoBehaviour
{

}
