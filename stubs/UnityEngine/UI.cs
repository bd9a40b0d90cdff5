// Stand-in for Unity's UI, events, pointer handlers, scene manager and Social API.
// Social keeps a local user and leaderboards in memory; sign-in succeeds unless the environment
// variable SOCIAL_SIGNIN is "fail" (or a test sets LocalUser.SignInFails), so that a failed sign-in can be seen.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates Unity's UnityAction delegates, UnityEvent, pointer handler interfaces, Graphic,
    /// Image, Text, Button, Toggle, SceneManager and Social in plain C#. Listeners run from a copy
    /// of the list, scene loads go to EngineLoop, and sign-in and score reports call back at once
    /// against leaderboards kept in memory.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }
        public void Invoke() { _listeners.ToList().ForEach(l => l()); }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
        public void Invoke(T0 arg0) { _listeners.ToList().ForEach(l => l(arg0)); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public UnityEvent onClick { get; } = new UnityEvent();
        public bool interactable { get; set; } = true;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled)
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Behaviour, IPointerClickHandler
    {
        private bool _isOn = true;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Flips isOn on any click, with no active or interactable check, unlike Unity's
            // Toggle, which acts only on a left click of an active, interactable toggle.
            isOn = !isOn;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // As in Unity, the scene changes at the end of the frame.
        public static void LoadScene(int sceneBuildIndex)
        {
            EngineLoop.RequestScene(sceneBuildIndex);
        }
    }
}

namespace UnityEngine
{
    public class LocalUser
    {
        public static bool SignInFails = Environment.GetEnvironmentVariable("SOCIAL_SIGNIN") == "fail";

        public bool authenticated { get; set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = !SignInFails;
            callback(authenticated);
        }
    }

    public static class Social
    {
        public static LocalUser localUser { get; } = new LocalUser();

        /// <summary>Stand-in: the scores reported to each leaderboard, in memory.</summary>
        public static readonly Dictionary<string, List<long>> Leaderboards = new Dictionary<string, List<long>>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (localUser.authenticated)
            {
                if (!Leaderboards.ContainsKey(board))
                {
                    Leaderboards[board] = new List<long>();
                }
                Leaderboards[board].Add(score);
            }
            callback(localUser.authenticated);
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("leaderboards:" + (Leaderboards.Count == 0 ? " none" : ""));
            foreach (var board in Leaderboards.Keys.ToList())
            {
                ShowLeaderboard(board);
            }
        }

        /// <summary>Stand-in: prints the scores reported to one leaderboard.</summary>
        public static void ShowLeaderboard(string board)
        {
            List<long> scores;
            Leaderboards.TryGetValue(board, out scores);
            Console.WriteLine("leaderboard " + board + ": " + string.Join(", ", scores ?? new List<long>()));
        }
    }
}
