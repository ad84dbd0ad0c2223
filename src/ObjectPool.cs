/*
 * Keeps a FIFO queue of prefab instances parented under this transform. Awake creates
 * initialPoolSize of them. GetObject dequeues one, or instantiates a new one when the queue is
 * empty, and PutObject returns one. currentPoolSize counts only queued objects. Cleanup reclaims
 * active children that are not queued.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour {

	private Queue<GameObject> pooledObjects;
	public Queue<GameObject> PooledObjects { get { return pooledObjects; } }
	
	public GameObject prefab;
	public int initialPoolSize;
	public int currentPoolSize;
	/// <summary>
	/// Only ever incremented, so each instance gets a unique numeric suffix.
	/// </summary>
	private int objectIndex;
	public bool deactivePooledObjects = true;
	public bool warnOnCreate = false;
	public bool sendResetMessage;
	
	public void Awake() {
		// The queue exists only after Awake, so GetObject and PutObject need Awake to have run
		// first.
		pooledObjects = new Queue<GameObject>(initialPoolSize);
		currentPoolSize = 0;
		for ( int i=0; i<initialPoolSize; ++i ) {
			GameObject obj = CreateNewObject();
			PutObject(obj);
		}
	}
	
	public void PutObject(GameObject gameObject) {
		// PoolReset is sent before the object is deactivated.
		if ( sendResetMessage ) {
			gameObject.SendMessage("PoolReset", SendMessageOptions.DontRequireReceiver);
		}
		if ( deactivePooledObjects ) {
			gameObject.SetActive(false);
		}
		pooledObjects.Enqueue(gameObject);
		++currentPoolSize;
	}
	
	public void PutObject(Component component) {
		PutObject(component.gameObject);
	}
	
	public GameObject GetObject() {
		GameObject obj;
		// A newly created object was never counted, so currentPoolSize is not decremented here.
		if ( pooledObjects.Count == 0 ) {
			if ( warnOnCreate ) {
				Debug.LogWarning(name + " Created new object.");
			}
			obj = CreateNewObject();
		}
		else {
			obj = pooledObjects.Dequeue();
			if ( deactivePooledObjects ) {
				obj.SetActive(true);
			}
			--currentPoolSize;
		}
		return obj;
	}
	
	public T GetObject<T>() where T : Component {
		// Returns null if the prefab has no component of type T.
		return GetObject().GetComponent<T>();
	}
	
	public void Cleanup() {
		for ( int i=0; i<transform.childCount; ++i ) {
			Transform c = transform.GetChild(i);
			// recycle
			if ( c.gameObject.activeSelf && !pooledObjects.Contains(c.gameObject) ) {
				PutObject(c.gameObject);
			}
		}
	}
	private GameObject CreateNewObject() {
		GameObject newObj =	GameObject.Instantiate(prefab) as GameObject;
		newObj.transform.parent = transform;
		// For example, the third instance created is named "Name(Clone) 3".
		newObj.name = newObj.name + " " + (++objectIndex);
		return newObj;
	}
}
