/*
 * Implements a fixed-size first-in, first-out queue in a circular array that producer and consumer
 * threads share under one monitor, ThisLock. Adding and removing go through Insert and Extract,
 * which must run while that lock is held. Both wake every waiting thread with PulseAll, so blocked
 * producers and consumers recheck their condition. Each operation comes in three forms: one that
 * fails at once, one that waits up to a timeout, and one that waits without limit by passing
 * TimeSpan.MaxValue to the timed form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace DeployAgent.Utils
{
  public class BlockingQueue<E> : IEnumerable<E> {

    private object[] items;

    private int takeIndex;

    private int putIndex;

    /// <summary>
    /// Changed only under the lock but updated with Interlocked, so Count can be read without
    /// taking the lock.
    /// </summary>
    private long count;

    private object thisLock = new object();

    [DebuggerHidden]
    public object ThisLock { get { return thisLock; } }

    public BlockingQueue(long capacity)
    {
      if (capacity <= 0) throw new ArgumentException();
      items = new object[capacity];
    }

    /// <summary>
    /// Wraps an index around the array: with capacity 3, index 2 becomes 3 % 3 = 0.
    /// </summary>
    private int Increment(int i) {
      return (++i % items.Length);
    }

    private void Insert(E x) {
      items[putIndex] = x;
      putIndex = Increment(putIndex);
      Interlocked.Increment(ref count);
      Monitor.PulseAll(ThisLock);
    }

    private E Extract() {
      object[] array = items;
      E x = (E)array[takeIndex];
      // Clearing the slot drops the array's reference to the removed element.
      array[takeIndex] = null;
      takeIndex = Increment(takeIndex);
      Interlocked.Decrement(ref count);
      Monitor.PulseAll(ThisLock);
      return x;
    }

    [DebuggerHidden]
    public long Capacity {
      get {
        return items.Length;
      }
    }

    [DebuggerHidden]
    public long Count {
      get {
        return Interlocked.Read(ref this.count);
      }
    }

    [DebuggerHidden]
    public long RemainingCapacity {
      get {
        return Capacity - Count;
      }
    }

    [DebuggerHidden]
    public bool IsEmpty {
      get {
        return Count == 0;
      }
    }

    [DebuggerHidden]
    public bool IsFull {
      get {
        return RemainingCapacity == 0;
      }
    }

    /// <summary>
    /// Does not wait: it returns false at once when the queue is full.
    /// </summary>
    public bool Offer(E e)
    {
      Monitor.Enter(ThisLock);
      try {
        try {
          if (IsFull) throw new InvalidOperationException("Queue is full");
        }
        catch 
        {
          Monitor.PulseAll(ThisLock);
          return false;
        }
        Insert(e);
        return true;
      }
      finally {
          Monitor.Exit(ThisLock);
      }
    }

    public void Add(E e)
    {
      if (!Offer(e)) throw new InvalidOperationException("Queue is full");
    }

    public bool Offer(E e, TimeSpan timeout)
    {
      if (timeout.Ticks < 0) throw new IndexOutOfRangeException();
      bool infinite = (timeout == TimeSpan.MaxValue);
      // The deadline is fixed once, so after each wakeup only the time that is left is waited.
      // With a 5 second timeout and a wakeup after 2 seconds with the queue still full, the next
      // wait is about 3 seconds.
      DateTime until = infinite ? DateTime.MaxValue : (DateTime.Now + timeout);
      Monitor.Enter(ThisLock);
      try {
        try {
          while (IsFull) {
            // PulseAll also wakes this thread for changes that free no slot, such as another
            // producer's insert, hence the loop. A negative remainder means the deadline has
            // passed.
            timeout = infinite ? Timeout.InfiniteTimeSpan : (until - DateTime.Now);
            if ((!infinite && timeout.Ticks < 0) || !Monitor.Wait(ThisLock, timeout))
              throw new TimeoutException("Queue is full");
          }
        }
        catch {
          Monitor.PulseAll(ThisLock);
          return false;
        }
        Insert(e);
        return true;
      }
      finally {
          Monitor.Exit(ThisLock);
      }
    }

    public void Add(E e, TimeSpan timeout)
    {
      if (!Offer(e, timeout)) throw new TimeoutException("Queue is full");
    }

    public void Put(E e)
    {
      Add(e, TimeSpan.MaxValue);
    }

    public E Pull()
    {
      Monitor.Enter(ThisLock);
      try {
        try {
          if (IsEmpty) throw new InvalidOperationException("Queue is empty");
        }
        catch {
          Monitor.PulseAll(ThisLock);
          throw;
        }
        return Extract();
      }
      finally {
          Monitor.Exit(ThisLock);
      }
    }

    /// <summary>
    /// Returns default(E) when empty, so an empty queue cannot be told apart from a stored default
    /// value.
    /// </summary>
    public E Poll()
    {
      try {
        return Pull();
      }
      catch (InvalidOperationException) {
        return default(E);
      }
    }

    public E Pull(TimeSpan timeout)
    {
      // A negative timeout is rejected before locking, and TimeSpan.MaxValue means waiting without
      // limit.
      if (timeout.Ticks < 0) throw new IndexOutOfRangeException();
      bool infinite = (timeout == TimeSpan.MaxValue);
      DateTime until = infinite ? DateTime.MaxValue : (DateTime.Now + timeout);
      Monitor.Enter(ThisLock);
      try {
        try {
          while (IsEmpty) {
            timeout = infinite ? Timeout.InfiniteTimeSpan : (until - DateTime.Now);
            if ((!infinite && timeout.Ticks < 0) || !Monitor.Wait(ThisLock, timeout))
              throw new TimeoutException("Queue is empty");
          }
        }
        catch {
          Monitor.PulseAll(ThisLock);
          throw;
        }
        return Extract();
      }
      finally {
          Monitor.Exit(ThisLock);
      }
    }

    public E Poll(TimeSpan timeout)
    {
      try {
        return Pull(timeout);
      }
      catch (TimeoutException) {
        return default(E);
      }
    }

    public E Take()
    {
      return Pull(TimeSpan.MaxValue);
    }

    public E Peek()
    {
      Monitor.Enter(ThisLock);
      try {
        try {
          if (IsEmpty) throw new InvalidOperationException("Queue is empty");
        }
        catch {
          Monitor.PulseAll(ThisLock);
          throw;
        }
        // Returns the oldest element without removing it.
        return (E)items[takeIndex];
      }
      finally {
          Monitor.Exit(ThisLock);
      }
    }

    public E Glimpse()
    {
      try {
        return Peek();
      }
      catch (InvalidOperationException) {
        return default(E);
      }
    }

    public E Peek(TimeSpan timeout)
    {
      if (timeout.Ticks < 0) throw new IndexOutOfRangeException();
      bool infinite = (timeout == TimeSpan.MaxValue);
      DateTime until = infinite ? DateTime.MaxValue : (DateTime.Now + timeout);
      Monitor.Enter(ThisLock);
      try {
        try {
          while (IsEmpty) {
            timeout = infinite ? Timeout.InfiniteTimeSpan : (until - DateTime.Now);
            if ((!infinite && timeout.Ticks < 0) || !Monitor.Wait(ThisLock, timeout))
              throw new TimeoutException("Queue is empty");
          }
        }
        catch {
          Monitor.PulseAll(ThisLock);
          throw;
        }
        return (E)items[takeIndex];
      }
      finally {
          Monitor.Exit(ThisLock);
      }
    }

    public E Glimpse(TimeSpan timeout)
    {
      try {
        return Peek(timeout);
      }
      catch (TimeoutException) {
        return default(E);
      }
    }

    public E Element()
    {
      return Peek(TimeSpan.MaxValue);
    }

    public void Clear()
    {
      // Monitor is reentrant, so the nested Take calls take the same lock again. Since the queue
      // is known not to be empty, Take never waits here.
      lock (ThisLock) {
        while (!IsEmpty) Take();
      }
    }

    /// <summary>
    /// Being an iterator, this method takes the copy on the first MoveNext, not at the call itself.
    /// Elements are then yielded after the lock is released, so later changes to the queue do not
    /// affect the enumeration.
    /// </summary>
    public IEnumerator<E> GetEnumerator()
    {
      E[] snapshot;
      lock (ThisLock) {
        snapshot = new E[Count];
        int i = takeIndex;
        for (int k = 0; k < snapshot.Length; k++) {
          snapshot[k] = (E)items[i];
          i = Increment(i);
        }
      }
      foreach (E e in snapshot) yield return e;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
