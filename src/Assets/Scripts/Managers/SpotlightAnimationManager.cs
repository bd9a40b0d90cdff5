/*
 * Drives four decorative sprite spotlights through a singleton created on first use. Initialize
 * spawns the spots from a prefab and queues their move onto an ellipse; the caller then calls
 * Update each frame, which passes the frame time to every SpotLight. Each Animation_ method adds
 * timed moves to the spots' queues. A SpotLight plays its queue in order and then either wanders
 * randomly inside the screen or, when looping, replays its last move from a saved position.
 * Initialize must run before the other instance methods, since they all index _spotLights.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpotlightAnimationManager
{
    private static SpotlightAnimationManager _instance;
    private List<SpotLight> _spotLights;
    /// <summary>
    /// The ellipse the spots gather on: 4 spots a quarter turn apart, half-width 4 and half-height
    /// 6 around _center.
    /// </summary>
    const int _nbSpots = 4;
    const float _width = 4f;
    const float _height = 6f;
    Vector3 _center = new Vector3(0f, 0f, 0f);

    public static SpotlightAnimationManager Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new SpotlightAnimationManager();
            }
            return _instance;
        }
    }

    public void Initialize(GameObject prefab)
    {

        _spotLights = new List<SpotLight>();
        for(int i=0; i<_nbSpots; i++)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate(prefab);
            // Angle i/4 of a full turn, i.e. 0, π/2, π and 3π/2, which gives ellipse points near
            // (4,0), (0,6), (-4,0) and (0,-6).
            float angle = i * 1f / _nbSpots * 2f * Mathf.PI;
            Vector3 _posCircle = new Vector3(_width * Mathf.Cos(angle), _height * Mathf.Sin(angle), 0);
            _posCircle += _center;
            // Each spot spawns at x = 6 or -6 according to the sign of its ellipse x, at the
            // ellipse height, then moves in through Animation_GoCenter.
            gameObject.transform.position = new Vector3((_posCircle.x > 0 ? 6 : -6), _posCircle.y, 0);
            SpotLight spotLight = new SpotLight(gameObject);
            _spotLights.Add(spotLight);
        }
        // Queues the 0.7 s move from the spawn point onto the ellipse.
        Animation_GoCenter();
    }

    public void Update()
    {

        for(int i=0; i<_nbSpots; i++)
        {
            _spotLights[i].Update(Time.deltaTime);
        }
    }

    public void BringOnFront()
    {
        for (int i = 0; i < _nbSpots; i++)
        {
            _spotLights[i].BringOnFront();
        }
    }
    public void BringOnBackground()
    {
        for (int i = 0; i < _nbSpots; i++)
        {
            _spotLights[i].BringOnBackground();
        }
    }

    public void Animation_GoSide()
    {
        // Spots 0 and 1 go to x = -5 and spots 2 and 3 to x = 5, each keeping its current height,
        // over 0.7 s.
        _spotLights[0].AddAnimation(new Vector3(-5f, _spotLights[0].Transform.position.y, 0f), 0, 0.7f);
        _spotLights[1].AddAnimation(new Vector3(-5f, _spotLights[1].Transform.position.y, 0f), 0, 0.7f);
        _spotLights[2].AddAnimation(new Vector3(5f, _spotLights[2].Transform.position.y, 0f), 0, 0.7f);
        _spotLights[3].AddAnimation(new Vector3(5f, _spotLights[3].Transform.position.y, 0f), 0, 0.7f);
    }

    public void Animation_GoCenter()
    {
        for (int i = 0; i < _nbSpots; i++)
        {
            // The same ellipse points as in Initialize, reached in 0.7 s with a rotation target of
            // 0.
            float angle = i * 1f / _nbSpots * 2f * Mathf.PI;
            Vector3 _posCircle = new Vector3(_width * Mathf.Cos(angle), _height * Mathf.Sin(angle), 0);
            _posCircle += _center;
            _spotLights[i].AddAnimation(_posCircle, 0, 0.7f);
        }
    }

    public void Animation_Fall()
    {
        // Spots are spread evenly across a band 1.3 times the screen width, centred on x = 0. With
        // a width of 10, AbsScreenX is 13 and the spots sit at 13/5 × (i+1) − 6.5, i.e. −3.9,
        // −1.3, 1.3 and 3.9.
        float AbsScreenX = Math.Abs(ApplicationModel.ScreenRight - ApplicationModel.ScreenLeft) * 1.3f;
        for (int i = 0; i < _nbSpots; i++)
        {
            _spotLights[i].Transform.position = new Vector3((AbsScreenX / (_nbSpots + 1)) * (i + 1) - AbsScreenX / 2 , ApplicationModel.ScreenTop, 0f);
            // The position is set before AddAnimation, so it becomes the loop start. Each spot
            // falls straight to the screen bottom over a random 0.5–2 s and then restarts from the
            // top.
            _spotLights[i].AddAnimation(new Vector3(_spotLights[i].Transform.position.x, ApplicationModel.ScreenBottom, 0f), 0, UnityEngine.Random.Range(0.5f, 2f), true);
        }
    }

    /// <summary>
    /// Queues stages per spot: spread along x = 0..3 over 5 s, then gather at the origin with
    /// staggered durations (spot 0 has no gathering move), then rise to (0,10) while rotating about
    /// the origin toward a 720° target over 5 s.
    /// </summary>
    public void Animation2()
    {
        _spotLights[0].AddAnimation(new Vector3(0f, 0f, 0f), 0f, 5f);
        _spotLights[1].AddAnimation(new Vector3(1f, 0f, 0f), 0, 5f);
        _spotLights[2].AddAnimation(new Vector3(2f, 0f, 0f), 0, 5f);
        _spotLights[3].AddAnimation(new Vector3(3f, 0f, 0f), 0, 5f);

        _spotLights[1].AddAnimation(new Vector3(0f, 0f, 0f), 0, 0.5f);
        _spotLights[2].AddAnimation(new Vector3(0f, 0f, 0f), 0, 1f);
        _spotLights[3].AddAnimation(new Vector3(0f, 0f, 0f), 0, 1.5f);

        _spotLights[0].AddAnimation(new Vector3(0f, 10f, 0f), 720, 5f);
        _spotLights[1].AddAnimation(new Vector3(0f, 10f, 0f), 720, 5f);
        _spotLights[2].AddAnimation(new Vector3(0f, 10f, 0f), 720, 5f);
        _spotLights[3].AddAnimation(new Vector3(0f, 10f, 0f), 720, 5f);
    }

    /// <summary>
    /// Plays a queue of timed moves, each given as a target position, a target z rotation and a
    /// duration, and switches to random wandering when the queue runs out.
    /// </summary>
    private class SpotLight
    {
        private GameObject _gameObject;
        ColorAnimator _colorAnimator;
        SpriteRenderer _gameObjectRenderer;
        const float Transparency = 0.7f;

        /// <summary>
        /// Index into the three parallel lists, which AddAnimation always extends together and
        /// InitializeWanderingMode clears together.
        /// </summary>
        private int _currentAnimation = -1;
        private Vector3 _direction;
        private float _rotationAngle;

        //list de l'animation en cours
        private List<Vector3> _targetPositions;
        private List<float> _targetRotationAngles;

        private List<float> _timers;

        /// <summary>
        /// Shared by the 0.5 s wandering re-aim and the duration of the current move; AddAnimation
        /// resets it.
        /// </summary>
        private float _elapsedTime;
        private int _nbAnimations;

        public AnimationState _animationState;

        private bool _isLooping;
        private Vector3 _loopingPosition;
        private Vector3 _targetWanderingDirection;

        public SpotLight(GameObject gameObject)
        {
            _gameObject = gameObject;
            _targetPositions = new List<Vector3>();
            _targetRotationAngles = new List<float>();
            _timers = new List<float>();
            _gameObjectRenderer = gameObject.GetComponent<SpriteRenderer>();
            _colorAnimator = new ColorAnimator(Transparency);
            // Starts with a random colour and at once fades toward another over 0.3; UpdateColor
            // chains a new fade whenever one ends.
            _gameObjectRenderer.color = _colorAnimator.GetRandomColor();
            _colorAnimator.GoToNextRandomColor(_gameObjectRenderer.color, 0.3f);

            BringOnBackground();
            // A new spot wanders until its first AddAnimation.
            InitializeWanderingMode();
        }

        public Transform Transform { get { return _gameObject.transform; } }
        private Vector3 CurrentTargetPosition { get { return _targetPositions[_currentAnimation]; } }
        private float CurrentTargetRotationAngle { get { return _targetRotationAngles[_currentAnimation]; } }
        public float Timer { get { return _timers[_currentAnimation]; } }
        public int CurrentAnimation { get { return _currentAnimation; } }

        private void InitializeWanderingMode()
        {
            // Empties the queue so the next AddAnimation starts again at index 0. _direction keeps
            // its last value, so wandering starts from it, clamped to ±1 per axis on the first
            // wander frame.
            _currentAnimation = 0;
            _nbAnimations = 0;
            _animationState = AnimationState.Wandering;
            _targetWanderingDirection = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), 0);
            _targetPositions.Clear();
            _targetRotationAngles.Clear();
            _timers.Clear();
        }

        public void Update(float deltaTime)
        {
            _elapsedTime += deltaTime;
            switch (_animationState)
            {
                case AnimationState.Animating:
                    UpdateAnimation(deltaTime);
                    CheckEndAnimationTimer();
                    break;
                case AnimationState.Wandering:
                    UpdateWanderingPosition(deltaTime);
                    break;
            }
            UpdateColor(deltaTime);
        }

        private void UpdateColor(float deltaTime)
        {
            _colorAnimator.Update(deltaTime, _gameObjectRenderer);
            if (_colorAnimator.IsAnimationOver)
            {
                _colorAnimator.GoToNextRandomColor(_gameObjectRenderer.color, 0.3f);
            }
        }

        private void UpdateAnimation(float deltaTime)
        {
            // Each frame moves by direction × deltaTime / duration, so over one duration the spot
            // covers the whole offset; e.g. an offset of (10,0) over 2 s gives 5 units per second.
            // The rotation turns about the world origin on the z axis, so it also swings the
            // position.
            Transform.Translate(_direction * deltaTime / this.Timer);
            Transform.RotateAround(Vector3.zero, new Vector3(0, 0, 1), _rotationAngle * deltaTime / this.Timer);
        }

        private void UpdateWanderingPosition(float deltaTime)
        {
            // Every 0.5 s the drift target gets a random nudge of up to ±0.5 per axis, added to
            // the old target rather than replacing it.
            if(_elapsedTime > 0.5f)
            {
                _targetWanderingDirection += new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), 0);
                _elapsedTime = 0f;
            }

            //prend en compte les rebons du screen
            if(_gameObject.transform.position.x > ApplicationModel.ScreenRight * 0.66f)
            {
                _targetWanderingDirection.x = -0.05f;
            }
            else if(_gameObject.transform.position.x < ApplicationModel.ScreenLeft * 0.66f)
            {
                _targetWanderingDirection.x = 0.05f;
            }

            // Past 66% of a screen bound, the target on that axis is forced back inward.
            if (_gameObject.transform.position.y > ApplicationModel.ScreenTop * 0.66f)
            {
                _targetWanderingDirection.y = -0.05f;
            }
            else if (_gameObject.transform.position.y < ApplicationModel.ScreenBottom * 0.66f)
            {
                _targetWanderingDirection.y = 0.05f;
            }

            // Only the sign of the target matters: velocity accelerates toward it at 0.8 per
            // second on each axis and is clamped to ±1 unit per second.
            float factorX = _targetWanderingDirection.x >= 0 ? 0.8f : -0.8f;
            float factorY = _targetWanderingDirection.y >= 0 ? 0.8f : -0.8f;

            _direction += new Vector3(factorX, factorY, 0) * deltaTime;

            float limit = 1f;
            if (_direction.x > limit)
                _direction.x = limit;
            if (_direction.y > limit)
                _direction.y = limit;
            if (_direction.x < -limit)
                _direction.x = -limit;
            if (_direction.y < -limit)
                _direction.y = -limit;

            _gameObject.transform.Translate(_direction * deltaTime);
        }

        public void CheckEndAnimationTimer()
        {
            if (_elapsedTime > this.Timer )
            {
                UpdateForNextAnimation();
                _elapsedTime = 0f;
            }
        }

        private void UpdateForNextAnimation()
        {
            // The next queued move takes its offset from where the spot actually is, not from the
            // previous target.
            if(_currentAnimation < _nbAnimations - 1)
            {
                _currentAnimation++;
                _direction = CurrentTargetPosition - _gameObject.transform.position;
                _rotationAngle = CurrentTargetRotationAngle - _gameObject.transform.rotation.eulerAngles.z;
            }
            else
            {
                if(_isLooping)
                {
                    // Looping restores the saved start position; the index and direction stay as
                    // they were, so the last move plays again from there.
                    InitializeAnimationLoop();
                }
                else
                {
                    InitializeWanderingMode();
                }
            }
        }

        private void InitializeAnimationLoop()
        {
            _gameObject.transform.position = _loopingPosition;
        }

        public void AddAnimation(Vector3 targetPosition, float targetRotationAngle, float timer)
        {
            AddAnimation(targetPosition, targetRotationAngle, timer, false);
        }

        public void AddAnimation(Vector3 targetPosition, float targetRotationAngle, float timer, bool looping)
        {
            // _isLooping comes from the latest call, so a non-looping append after a looping one
            // turns looping off for the whole queue.
            _isLooping = looping;
            _targetPositions.Add(targetPosition);
            _targetRotationAngles.Add(targetRotationAngle);
            _timers.Add(timer);
            _elapsedTime = 0f;
            _nbAnimations++;
            // Only the first move of a fresh queue computes its direction here; later appends wait
            // for UpdateForNextAnimation. Because _elapsedTime resets on every append, the timer
            // of the move in progress restarts too.
            if(_animationState != AnimationState.Animating)
            {
                _animationState = AnimationState.Animating;
                _currentAnimation = 0;
                _direction = CurrentTargetPosition - _gameObject.transform.position;
                _rotationAngle = CurrentTargetRotationAngle - _gameObject.transform.rotation.eulerAngles.z;
            }
            if (looping)
            {
                // The loop start is the position at the time of the call.
                _loopingPosition = _gameObject.transform.position;
            }
        }

        public void BringOnBackground()
        {
            _gameObjectRenderer.sortingLayerName = "Background";
        }

        public void BringOnFront()
        {
            _gameObjectRenderer.sortingLayerName = "Default";
        }
    }

    private enum AnimationState
    {
        Animating, Wandering, Stopping
    }
}
