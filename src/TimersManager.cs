/*
 * Keeps one lazily created shared list of objects and ticks them with the frame's delta time, then
 * drops any that report IsDone. Add puts items in a pending list, and DoUpdate merges that list in
 * before it ticks anything.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

// ReSharper disable InconsistentNaming
internal class TimersManager 
{
   
   
   private static TimersManager _instance;
   private readonly List<IHaveUpdate> _items = new List<IHaveUpdate>();
   private readonly List<IHaveUpdate> _newItems = new List<IHaveUpdate>();


   public TimersManager()
   {
      
   }


   /// <summary>
   /// Возвращает экземпляр объекта
   /// </summary>
   public static TimersManager Instance
   {
      get
      {
         if (_instance == null)
         {
            _instance = new TimersManager();
         }
         return _instance;
      }
   }


   /// <summary>
   /// Добавляет объект в очередь на обновление
   /// </summary>
   /// <param name="item"></param>
   public static void Add(IHaveUpdate item)
   {
      // Duplicates are checked across both lists. Writing to _newItems instead of _items means Add
      // never changes the list DoUpdate enumerates.
      if (!Instance._newItems.Contains(item) && !Instance._items.Contains(item))
      {
         Instance._newItems.Add(item);
      }
   }


   /// <summary>
   /// Обновляет таймеры
   /// </summary>
   public void DoUpdate()
   {
      _items.AddRange(_newItems);
      _newItems.Clear();
      bool isBundlesDone = false;
      foreach (var item in _items)
      {
         // Only the first BundlesLoader is ticked in each call. For example, with two loaders the
         // second one waits, but it stays listed.
         if (item is BundlesLoader)
         {
            if (isBundlesDone)
               continue;
            isBundlesDone = true;
         }

         item.DoUpdate(Time.deltaTime);
      }
      // Removal happens after the loop because removing inside foreach would throw.
      _items.RemoveAll(x => x.IsDone);
   }


   public void Clear()
   {
      _items.Clear();
      _newItems.Clear();
   }
}
