/*
 * Keeps one SubPool per prefab name in a static Hashtable, each on a child "<name>_pool" object
 * under a shared "Pools" root. CreatePool must run before GetItem, which reads the table without a
 * null check. Returned items are matched to their pool by GameObject name, which works because
 * SubPool names each copy after its prefab.
 */
using UnityEngine;
using System.Collections;

// Обертка, реализующая функционал всех пулов объектов в одном мелком статическом классе, каждый под свой Item
// Пулы создаются при первой надобности, а потом работают через static методы
public class Pool {

    /// <summary>
    /// Maps prefab name to that prefab's SubPool component.
    /// </summary>
    protected static Hashtable _pools;

    // корневой объект для хранения пулов
    protected static GameObject _holder;

    public static void CreatePool(GameObject pref, int allocateCount, EmptyActionType onEmptyAction = EmptyActionType.ignore) {

        if ( null == _holder ) {
            _holder = new GameObject("Pools");
        }

        // создаем новый пул, если еще не существует
        if ( _pools == null ) {
            _pools = new Hashtable();
        }

        // A second call with the same prefab name changes nothing, so the first call's count and
        // empty action stay in effect.
        if ( ! _pools.ContainsKey(pref.name) ) {
            // сбор ссылок
            GameObject poolGO = new GameObject(pref.name + "_pool");
            poolGO.transform.parent = _holder.transform;

            SubPool subPoolScript = poolGO.AddComponent<SubPool>();
            subPoolScript.Initialize(pref, onEmptyAction, allocateCount);

            _pools.Add(pref.name, subPoolScript);
        }
    }

    // получить объект
    public static GameObject GetItem(string id) {
        if( _pools.ContainsKey(id) ) {
            return (_pools[id] as SubPool).GetItem();
        }
        return null;
    }

    public static GameObject GetItem(string id, Vector3 position) { return GetItem(id, position, Quaternion.identity); }

    /// <summary>
    /// SubPool has already activated the item and zeroed its local position; this then sets the
    /// world pose and applies enable, so enable false hands back an inactive object.
    /// </summary>
    public static GameObject GetItem(string id, Vector3 position, Quaternion rotation, bool enable = true) {
        if ( _pools.ContainsKey(id) ) {
            GameObject go = ( _pools[id] as SubPool ).GetItem();
            if ( go != null ) {
                go.transform.position = position;
                go.transform.rotation = rotation;
                go.SetActive(enable);
            }
            return go;
        }
        return null;
    }

    // возвратить объект
    public static void RestoreOrDestroyItem( GameObject item, bool enable = false ) {
        // Before any pool exists the item is left as it is, neither pooled nor destroyed.
        if( _pools == null ) {
            return;
        }

        // An item whose name matches no pool is destroyed rather than kept.
        if( _pools.ContainsKey(item.name) ) {
            (_pools[item.name] as SubPool).RestoreOrDestroyItem(item, enable);
        } else {
            GameObject.Destroy(item);
        }
    }

    public static void RemoveRefAndAddNewItem( GameObject item ) {
        if( _pools == null ) {
            return;
        }

        if( _pools.ContainsKey(item.name) ) {
            (_pools[item.name] as SubPool).RemoveRefAndAddNewItem(item);
        }
    }

    // free memory
    public static void Destroy() {
        // Only drops the static references; the root object and the pooled instances stay in the
        // scene.
        _pools = null;
        _holder = null;
    }
}
