/*
 * Lets code that is not a MonoBehaviour start and stop Unity coroutines through a supplied host.
 */
using System.Collections;
using UnityEngine;

namespace CalvaVan.Common
{
    public interface ICoroutineProvider
    {
        Coroutine StartCoroutine(IEnumerator routine);
        void StopCoroutine(Coroutine routine);
    }
}
