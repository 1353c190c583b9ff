/*
 * Pre-instantiates inactive copies of one prefab and hands them out from a first-in first-out
 * stock queue, tracking handed-out ones in _used. When the stock is empty, reuse takes back the
 * oldest handed-out item, create instantiates one more, and any other action yields null. Returned
 * items go to the end of the queue under this pool object.
 */
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// универсальный пулинг объектов
internal class SubPool : MonoBehaviour {

    protected static readonly ILog Log = UnityLogManager.Default.GetLogger( typeof(SubPool));

    protected GameObject prefab;  
    protected Queue<GameObject> _stock;    // готовы к употреблению
    protected List<GameObject>  _used = new List<GameObject>();

    protected EmptyActionType _onEmptyAction;
    protected int maxAllocateCount;
    public int MaxAllocateCount {
        get { return maxAllocateCount; }
    }

    public void Initialize(GameObject pref, EmptyActionType onEmptyAction, int allocateCount) {

        maxAllocateCount = allocateCount;

        _onEmptyAction = onEmptyAction;

        int cnt = allocateCount;
        _stock = new Queue<GameObject>(allocateCount);

        prefab = pref;
        // _stock
        while ( cnt > 0 ) {
            Add(pref);
            cnt--;
        }
    }

    //добавляем новый объект в пул (в запасники), возвращаем его
    private GameObject Add( GameObject pref ) {
        GameObject go = (GameObject)Object.Instantiate(pref);
        go.SetActive(false);
        go.transform.parent = transform;
        // Copies take the template's name so Pool can route them back by name.
        go.name = pref.name;
        _stock.Enqueue(go);
        return go;
    }

    // Получить объект из пула (из запасников скорее всего)
    public GameObject GetItem() {

        if(_stock == null) {
            Log.Error("_stock is Null");
            return null;
        }

        if(_used == null) {
            Log.Error("_used is Null");
            return null;
        }

        GameObject go = null;
        if ( _stock.Count > 0 ) {
            go = (GameObject)_stock.Dequeue();
        } else {
            // недостаточный резерв, по-разному, в зависимости от типа создания
            if ( _onEmptyAction == EmptyActionType.reuse ) {
                // Example: allocate 2, hand out A then B; a third call returns A again without it
                // being restored, and A moves to the end of _used.
                go = _used[0];
                _used.RemoveAt(0);
            } else if ( _onEmptyAction == EmptyActionType.create ) {
                // Grows the pool past maxAllocateCount; the new copy is queued and then taken at
                // once.
                Add(prefab);
                go = _stock.Dequeue();
            }
        }

        if ( null != go ) {
            _used.Add(go);
            go.SetActive(true);
            // Position is relative to the current parent, which is this pool object unless the
            // caller has reparented the item.
            go.transform.localPosition = Vector3.zero;
        }

        return go;
    }

    // Возвращаем в пулл состояния отдыха
    public void RestoreOrDestroyItem( GameObject item, bool enable ) {
        if( item == null ) {
            return;
        }

        if( _used.Contains(item) ) { // сохраняем в пул
            item.SetActive(enable);
            _used.Remove(item);
            _stock.Enqueue(item);
            item.transform.parent = transform;
        } else {
            // Objects not currently handed out by this pool are destroyed instead of queued.
            GameObject.Destroy(item);
        }
    }	

    public void RemoveRefAndAddNewItem( GameObject item ) {
        if( item == null || _used == null || _stock == null) {
            return;
        }

        if( _used.Contains(item) ) {
            _used.Remove(item);
        } 

        if ( _stock.Contains(item) ) {
            // Queue has no Remove, so the stock is rebuilt from a list, keeping the order of the
            // other items.
            List<GameObject> list = _stock.ToList();
            list.Remove(item);
            _stock = new Queue<GameObject>(list);
        }

        // Instantiates a copy of the given item, not of the prefab, as the replacement stock
        // entry; the item itself is only unlinked, not destroyed.
        Add(item);
    }

    private void OnDestroy() {
        // After this, GetItem logs an error and returns null.
        _stock = null;
        _used = null;
    }
}
