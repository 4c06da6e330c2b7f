/*
 * Makes a list of objects blink for two seconds and marks the owner invincible for that time. Once
 * the timer ends, every target is switched back on and invincibility is cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlickerObject : MonoBehaviour {
    
    public bool invincible { get; private set; }
    public List<GameObject> flickerTarget;

    float _flickerTime;
    bool _activeState;

    void Start() {
    }

    public void StartFlicker() {
        _activeState = false;
        invincible = true;
        StartCoroutine("DoFlicker");
    }

    public IEnumerator DoFlicker() {

        Timer t = new Timer(2);
        int len = flickerTarget.Count;

        while (t.progress < 1) {
            
            for (int i = 0; i < len; i++) {
                flickerTarget[i].SetActive(_activeState);
            }

            _activeState = !_activeState;
            // The interval shrinks as the timer runs. At progress 0 it is 0.05 + 0.1 = 0.15 s, and
            // at progress 0.5 it is 0.05 + 0.05 = 0.1 s, so the blinking speeds up toward the end.
            _flickerTime = .05f + (.1f * (1-t.progress));
            yield return new WaitForSeconds(_flickerTime);
        }

        for (int i = 0; i < len; i++) {
            flickerTarget[i].gameObject.SetActive(true);
        }


        invincible = false;
    }

    void Update() {
	
	}
}
