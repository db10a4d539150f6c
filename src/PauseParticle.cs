/*
 * Pauses a particle effect and hides it by moving its whole hierarchy to the Hide layer, then
 * later restores the layers and resumes it. On the first Pause it records the original layer of
 * each object under this one. Resume restores those layers, plays the root system again and
 * collects the descendant systems. After that, Update steps any paused descendant that still has
 * particles and stops empty paused ones, as long as the root is not paused.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseParticle : MonoBehaviour 
{
    private Dictionary<GameObject, int> _layerMap;
    private HashSet<ParticleSystem> _descendantParticles;

    public void Pause()
    {
        if(particleSystem == null)
        {
            return;
        }

        //自分も含めて子孫のパーティクルを停止
        particleSystem.Pause();

        //エフェクトの削除時に、パーティクルを再生させると子孫のパーティクルが再生されなくなるのでレイヤーを変更し、カメラに表示されなようにする
        if(_layerMap == null)
        {
            // Built only on the first Pause and reused afterwards, so later calls restore the
            // layers recorded that first time.
            _layerMap = new Dictionary<GameObject, int>();
            AddLayerMap(gameObject);
        }

        // Every recorded object is moved, descendants included.
        ChangeLayer(LayerMask.NameToLayer("Hide"));
        
    }

    private void AddLayerMap(GameObject obj)
    {
        _layerMap[obj] = obj.layer;

        foreach (Transform child in obj.transform)
        {
            AddLayerMap(child.gameObject);
        }
    }

    private void ChangeLayer(int layer)
    {
        foreach (var obj in _layerMap.Keys)
        {
            obj.layer = layer;
        }
    }

    public void Resume()
    {
        if (particleSystem == null)
        {
            return;
        }

        // A Resume with no earlier Pause does nothing, since there are no layers to restore.
        if(_layerMap == null)
        {
            return;
        }

        RevertLayer();

        //親を再生
        particleSystem.Play();

        //子孫を集める
        _descendantParticles = new HashSet<ParticleSystem>();
        // Rebuilt on each Resume; the root is skipped because it was already played above.
        ScanParticleRecurrence(transform, true);

    }

    private void RevertLayer()
    {
        foreach(var pair in _layerMap)
        {
            pair.Key.layer = pair.Value;
        }
    }

    private void ScanParticleRecurrence(Transform t, bool isRoot)
    {
        if(!isRoot && t.particleSystem != null)
        {
            _descendantParticles.Add(t.particleSystem);
        }

        foreach(Transform child in t)
        {
            ScanParticleRecurrence(child, false);
        }
    }

    private void Update() 
    {
        if(particleSystem == null)
        {
            return;
        }

        if(particleSystem.isPaused)
        {
            return;
        }

        if(_descendantParticles == null)
        {
            return;
        }

        //子孫のパーティクルが終わっているのに停止していなければ、停止させる
        foreach(ParticleSystem ps in _descendantParticles)
        {
            if(ps.isPlaying)
            {
                continue;
            }

            // A paused descendant with no particles left is stopped, so it does not stay paused.
            if(ps.particleCount == 0)
            {
                if(ps.isPaused)
                {
                    ps.Stop(false);
                }

                continue;
            }

            // Moves the descendant forward by one frame's time without restarting it or its
            // children, so its remaining particles play out.
            ps.Simulate(Time.deltaTime, false, false);
        }
    }
}
