/*
 * Recycles GameObjects. Release deactivates an object and parks it at the back of a linked list,
 * under a scene object named "Pool". Acquire takes the front object, reactivates it at the scene
 * root and lets the optional initializer copy state from a mimic. When the pool is empty, the
 * creator makes a new object on demand. Fill pre-creates a batch, either all at once or as a
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ObjectPool
{
    /// <summary>
    /// Method to create an instance of the needed object.
    /// </summary>
    private readonly Func<GameObject> creator;

    /// <summary>
    /// Method to initialize the object to a copy.
    /// </summary>
    private readonly Action<GameObject, GameObject> initializer;

	private readonly LinkedList<GameObject> pool = new LinkedList<GameObject>();

    public ObjectPool( Func<GameObject> _creator, Action<GameObject, GameObject> _initializer = null )
    {
        if( _creator == null )
        {
            // The creator is required because Fill and Acquire call it whenever objects must be
            // made; the initializer may be null.
            throw new Exception( "Need a creator to make the gameobject" );
        }
        creator = _creator;
	    initializer = _initializer;
    }

    private static Transform poolParent
    {
        get
        {
            // The parent is looked up by name on every Release, so if it has been destroyed a new
            // one is made the next time.
            GameObject o = GameObject.Find( "Pool" );
            return o == null ? new GameObject( "Pool" ).transform : o.transform;
        }
    }

    public void Fill( int _count )
    {
        if( pool.Count > 0 )
        {
            foreach( GameObject go in pool )
            {
                UnityEngine.Object.Destroy( go );
            }
            pool.Clear();
        }
        for( int i = 0; i < _count; i++ )
        {
            Release( creator.Invoke() );
        }
    }

    public IEnumerator Fill( int _count, int _yieldEvery )
    {
        if( pool.Count > 0 )
        {
            foreach( GameObject go in pool )
            {
                UnityEngine.Object.Destroy( go );
            }
            pool.Clear();
        }

        int counter = 0;

        for( int i = 0; i < _count; i++ )
        {
            Release( creator.Invoke() );

            counter++;
            // With _count 12 and _yieldEvery 5, the coroutine pauses one frame after the 5th and
            // the 10th objects. A _yieldEvery of zero or less never matches the counter, so it
            // never pauses.
            if( counter == _yieldEvery )
            {
                yield return null;
                counter = 0;
            }
        }
    }

    public GameObject Acquire( GameObject _mimic = null )
    {
        if( pool.Count == 0 )
        {
            Release( creator.Invoke() );
        }

        GameObject g = pool.First.Value;
		pool.RemoveFirst();
        // Unity's == reports a destroyed object as null. Pooled objects destroyed elsewhere are
        // therefore dropped, and the next one, or a newly created one, is taken instead.
        if( g == null )
        {
            return Acquire( _mimic );
        }

        g.SetActive( true );
        g.transform.SetParent( null );
        
        if( initializer != null )
        {
            initializer.Invoke( g, _mimic );
        }

        return g;
    }

    public void Release( GameObject _item )
    {
        if( _item != null )
        {
            pool.AddLast( _item );
            _item.SetActive( false );
            _item.transform.SetParent( poolParent );
        }
    }

    public int Count { get { return pool.Count; } }
}
