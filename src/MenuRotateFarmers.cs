/*
 * When rotates is set, this menu farmer turns once, at start, to face its grandparent's fourth
 * child.
 */
using UnityEngine;

public class MenuRotateFarmers : MonoBehaviour
{
    [SerializeField] private bool rotates;
    private Transform duck;

    private void Start()
    {
        if (rotates)
        {
            duck = transform.parent.parent.GetChild(3).transform;
            transform.LookAt(duck.position);
        }
    }

    private void Update()
    {
        
    }
}
