/*
 * Wraps a UI Button so that each click plays that button's click sound before calling the given
 * handler with the button; Tag holds free caller data.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Расширение над кнопкой. Позволяет задать поведение и теги
class xButton {

   readonly Action<Button> _handler;
   readonly Button _button;

   ClickSound _click;

   public xButton(Action<Button> handler, Button btn) {
      _handler = handler;
      _button = btn;
      _button.onClick.AddListener(OnClick);

      var cc = btn.GetComponent<ClickSoundChoice>();
      // A button with no ClickSoundChoice component gets ClickSound.None.
      _click = cc != null ? cc.Click : ClickSound.None;
   }

   void OnClick() {
      ScreenManager.PlayClickSound(_click);
      // A null handler is allowed, and the sound still plays.
      if (_handler != null) {
         _handler(_button);
      }
   }

   public Button Obj {
      get {
         return _button;
      }
   }
   public string Tag { get; set; }
}
