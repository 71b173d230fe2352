/*
 * Runs any yield object as a coroutine on this MonoBehaviour, then invokes the callback once it
 * finishes, so callers outside coroutines can wait on Unity yields.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using XLua;

using System;

public class Coroutine_Runner : MonoBehaviour
{



    public void YieldAndCallback(object to_yield, Action callback)
    {
        StartCoroutine(CoBody(to_yield, callback));
    }

    IEnumerator CoBody(object to_yield, Action callback)
    {
        // An IEnumerator is started as a nested coroutine so its whole body runs before the
        // callback; any other object is yielded directly.
        if (to_yield is IEnumerator)
        {

            yield return StartCoroutine((IEnumerator)to_yield);
        }
        else
        {
            yield return to_yield;
        }

        callback();
    }
}
