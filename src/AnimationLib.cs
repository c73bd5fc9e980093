/*
 * Builds frame-driven tweens for Unity objects: moves, swings, scales, spins, sprite flips, number
 * counts, fades and flickers, each as an AnimationBehavior. A builder first checks for a
 * SceneManager instance, a current scene and its AnimationManager, and returns null if any is
 * missing. It then reads starting values, picks a Loop or Once behavior, and attaches an onUpdate
 * closure that receives dt, sometimes with onEnd or onTerminate as well. Timers, start values and
 * directions live only in those closures, so each call owns its own state and the class keeps
 * none. The behavior is registered with the current scene's AnimationManager and returned to the
 * caller, except for one SpriteChangeAnim overload, which registers with a scene passed in.
 */
using UnityEngine;
using PRIRORA.Animation;

public static class AnimationLib {

    /// <summary>
    /// Starts an alpha flicker on every SVGRenderer and SpriteRenderer under rootObj, rootObj
    /// itself and inactive children included. Each renderer gets its own speed drawn between
    /// minSpeed and maxSpeed, so they pulse out of step. The behaviors returned by
    /// FlickerColorAlpha are not kept, so this method gives the caller nothing to stop them with.
    /// </summary>
    public static void AddSparkleAnimations(this GameObject rootObj, float minSpeed, float maxSpeed) 
    {
        // When there is no scene manager, current scene, animation manager or root, the method
        // returns without doing anything.
        if (SceneManager.Instance == null)
            return;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || rootObj == null)
            return;

        SVGImporter.SVGRenderer[] svgs = rootObj.GetComponentsInChildren<SVGImporter.SVGRenderer>(true);
        SpriteRenderer[] sprites = rootObj.GetComponentsInChildren<SpriteRenderer>(true);

        if (svgs != null)
        {
            foreach (SVGImporter.SVGRenderer rend in svgs)
            {
                // The SVG overload's default duration of float.MaxValue selects a Loop.
                FlickerColorAlpha(rend, Random.Range(minSpeed, maxSpeed));
            }
        }

        if (sprites != null)
        {
            foreach (SpriteRenderer rend in sprites)
            {
                // The two-argument sprite overload passes isLooping true, so this flicker loops
                // too. Each flicker records the renderer's current alpha for its onEnd.
                FlickerColorAlpha(rend, Random.Range(minSpeed, maxSpeed));
            }
        }

    }

    /// <summary>
    /// Dims the view with a translucent overlay and raises every renderer and text under rootObj
    /// above it, so that subtree stays visible. The returned Loop behavior's onEnd lowers the same
    /// components and destroys the overlay. If the scene, its animation manager or rootObj is
    /// missing, it returns null and creates nothing.
    /// </summary>
    public static AnimationBehavior BlackScreenHighlight(GameObject rootObj) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || rootObj == null)
            return null;

        // One value serves three roles: the overlay's order, the amount added when lifting, and
        // the threshold that decides whether a renderer counts as lifted.
        const int SORTING_ORDER = 20000;

        // The overlay is parented to the scene root and placed on the UI layer. It draws the cover
        // sprite tinted white at 75% alpha.
        GameObject blackScreen = new GameObject("black bg");
        blackScreen.transform.parent = currentScene.Root.transform;
        blackScreen.layer = LayerMask.NameToLayer("UI");
        SpriteRenderer spRend = blackScreen.AddComponent<SpriteRenderer>();
        spRend.sprite = Resources.Load<Sprite>("Source/Splash/Source/cover");
        spRend.color = new Color(1f, 1f, 1f, .75f);
        spRend.sortingOrder = SORTING_ORDER;
        // The scale comes from the screen size in pixels, e.g. 1920 by 1080, so the sprite is
        // stretched over the view.
        blackScreen.SetLossyScale(new Vector3(Screen.width, Screen.height, 1));

        // These lists are gathered once and captured by onEnd, so components added under rootObj
        // after this call are not lowered later.
        SVGImporter.SVGRenderer[] svgs = rootObj.GetComponentsInChildren<SVGImporter.SVGRenderer>(true);
        SpriteRenderer[] sprites = rootObj.GetComponentsInChildren<SpriteRenderer>(true);
        TextMesh[] tMeshes = rootObj.GetComponentsInChildren<TextMesh>(true);
        TMPro.TextMeshPro[] tmPros = rootObj.GetComponentsInChildren<TMPro.TextMeshPro>(true);

        if (svgs != null)
        {
            foreach (SVGImporter.SVGRenderer rend in svgs)
            {
                // Only renderers below the offset are raised; e.g. 5 becomes 20005 and sorts above
                // the overlay at 20000. Renderers already at or above it keep their order.
                if (rend.sortingOrder < SORTING_ORDER)
                {
                    rend.sortingOrder += SORTING_ORDER;
                }
            }
        }

        if (sprites != null)
        {
            foreach (SpriteRenderer rend in sprites)
            {
                if (rend.sortingOrder < SORTING_ORDER)
                {
                    rend.sortingOrder += SORTING_ORDER;
                }
            }
        }

        if (tMeshes != null)
        {
            foreach (TextMesh tMesh in tMeshes)
            {
                // TextMesh has no sortingOrder of its own, so the order is raised through its
                // renderer.
                if (tMesh.renderer.sortingOrder < SORTING_ORDER)
                {
                    tMesh.renderer.sortingOrder += SORTING_ORDER;
                }
            }
        }

        if (tmPros != null)
        {
            foreach (TMPro.TextMeshPro tMesh in tmPros)
            {
                // TextMeshPro text is lifted the same way, through its renderer.
                if (tMesh.renderer.sortingOrder < SORTING_ORDER)
                {
                    tMesh.renderer.sortingOrder += SORTING_ORDER;
                }
            }
        }

        // No duration is set, so the dim stays in place until the behavior's onEnd runs.
        AnimationBehavior animBh = new AnimationBehavior(AnimationBehavior.Type.Loop);
        // Restoring undoes renderers now at or above the threshold, so one at exactly 20000 after
        // lifting (originally 0) returns to 0. Reentrant use on the same objects is not tracked:
        // a second call skips already-lifted renderers, and the first onEnd lowers them all.
        animBh.onEnd = () =>  {
            if (svgs != null)
            {
                foreach (SVGImporter.SVGRenderer rend in svgs)
                {
                    if (rend.sortingOrder >= SORTING_ORDER)
                    {
                        rend.sortingOrder -= SORTING_ORDER;
                    }
                }
            }

            if (sprites != null)
            {
                foreach (SpriteRenderer rend in sprites)
                {
                    if (rend.sortingOrder >= SORTING_ORDER)
                    {
                        rend.sortingOrder -= SORTING_ORDER;
                    }
                }
            }
            
            if (tMeshes != null)
            {
                foreach (TextMesh tMesh in tMeshes)
                {
                    if (tMesh.renderer.sortingOrder >= SORTING_ORDER)
                    {
                        tMesh.renderer.sortingOrder -= SORTING_ORDER;
                    }
                }
            }

            if (tmPros != null)
            {
                foreach (TMPro.TextMeshPro tMesh in tmPros)
                {
                    if (tMesh.renderer.sortingOrder >= SORTING_ORDER)
                    {
                        tMesh.renderer.sortingOrder -= SORTING_ORDER;
                    }
                }
            }

            // The overlay is destroyed only after every captured component has been lowered.
            UnityEngine.Object.Destroy(blackScreen);
        };
        // Returned so the caller holds the behavior whose onEnd undoes the highlight.
        currentScene.AnimationManager.AddAnimation(animBh);
        return animBh;

    }

    //Tween like animations for game objects
    //LERPS
    public static AnimationBehavior LerpWorldPosGameObject(GameObject obj, Vector3 destination, float durationInSeconds, bool isLooping = false) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null)
            return null;

        // Moves obj in world space from its current position to destination over
        // durationInSeconds. The start is captured here, so moving obj elsewhere mid-tween does
        // not change the path. obj must be non-null, since it is read here without a check.
        Vector3 from = obj.transform.position;
        Vector3 to = destination;
        float duration = durationInSeconds;
        float timer = 0;
        AnimationBehavior ab = null;
        // isLooping selects a Loop, otherwise a Once; both get the duration set below.
        if (!isLooping) {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        }
        else {
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        }
        ab.duration =  duration;    
        ab.onUpdate = (dt) => {
            timer += dt;
            // Vector3.Lerp clamps its fraction to 0..1, so once timer passes duration obj sits on
            // destination. For example, duration 2 and timer 2.1 give exactly destination.
            obj.transform.position = Vector3.Lerp(from, to, timer/duration);

            // When looping, the timer restarts after it exceeds duration. The next frame then puts
            // obj back near the start captured at the call, not near where it is now.
            if (isLooping && timer > duration) {
                timer = 0;
            }

        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    /// <summary>
    /// Swings obj's world position back and forth between firstPoint and secondPoint. speedFactor
    /// scales time, so one full round trip takes 2 / speedFactor seconds, e.g. 4 seconds at 0.5.
    /// </summary>
    public static AnimationBehavior PingPongWorldPosGameObject(GameObject obj, Vector3 firstPoint, Vector3 secondPoint, float speedFactor = 1) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null)
            return null;

        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        ab.onUpdate = (dt) => {
            timer += dt* speedFactor;
            // Mathf.PingPong(t, 1) repeats every 2, so subtracting 2 keeps the timer small without
            // changing the output. For example, timer 2.3 becomes 0.3, and PingPong of 1.5 is 0.5,
            // halfway back.
            if (timer > 2) {
                timer -= 2;
            }
            obj.transform.position = Vector3.Lerp(firstPoint, secondPoint, Mathf.PingPong(timer, 1));
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    /// <summary>
    /// Same swing as the world-space version, but on localPosition, so the two points are relative
    /// to obj's parent.
    /// </summary>
    public static AnimationBehavior PingPongLocalPosGameObject(GameObject obj, Vector3 firstPoint, Vector3 secondPoint, float speedFactor = 1) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null)
            return null;

        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        ab.onUpdate = (dt) => {
            timer += dt* speedFactor;
            if (timer > 2) {
                timer -= 2;
            }
            // Unity's null comparison is true for a destroyed object, so the behavior deletes
            // itself once obj is gone instead of writing to it.
            if (obj == null) {
                ab.Delete();
            }
            else {
                obj.transform.localPosition = Vector3.Lerp(firstPoint, secondPoint, Mathf.PingPong(timer, 1));
            }
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    /// <summary>
    /// Scales obj between firstPoint and secondPoint on the same two-second ping-pong cycle.
    /// justOnce replaces the Loop with a Once, and that Once gets no duration here.
    /// </summary>
    public static AnimationBehavior PingPongLocalScaleGameObject(GameObject obj, Vector3 firstPoint, Vector3 secondPoint, float speedFactor = 1, bool justOnce = false) {
        if (SceneManager.Instance == null || obj == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null)
            return null;

        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        if (justOnce) {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        }
        ab.onUpdate = (dt) => {
            timer += dt* speedFactor;
            if (timer > 2) {
                timer -= 2;
            }
            // A destroyed obj is skipped each frame, but unlike the local-position swing, nothing
            // here deletes the behavior.
            if (obj != null)
                obj.transform.localScale = Vector3.Lerp(firstPoint, secondPoint, Mathf.PingPong(timer, 1));
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    /// <summary>
    /// Swings obj's local rotation between two sets of Euler angles. It lerps the angles rather
    /// than the rotations, so 0 to 90 on Z passes 45 at the midpoint. The Once gets a fixed
    /// duration of 1 whatever speedFactor is.
    /// </summary>
    public static AnimationBehavior PingPongRotationGameObject(GameObject obj, Vector3 firstPoint, Vector3 secondPoint, float speedFactor = 1) {
        if (SceneManager.Instance == null || obj == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null)
            return null;

        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = 1;
        ab.onUpdate = (dt) => {
            timer += dt* speedFactor;
            if (timer > 2) {
                timer -= 2;
            }
            if (obj != null)
                obj.transform.localRotation = Quaternion.Euler(Vector3.Lerp(firstPoint, secondPoint, Mathf.PingPong(timer, 1)));
        };

        // onEnd sets the local rotation to zero angles, not to the rotation obj had before the
        // swing.
        ab.onEnd = () => {
            if (obj != null)
            {
                obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
            }
        };

        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    //SMOOTH DAMPS
    public static AnimationBehavior SmoothDampWorldPosGameObject(GameObject obj, Vector3 destination, float durationInSeconds) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null)
            return null;

        // Eases obj's world position toward destination with Vector3.SmoothDamp, using
        // durationInSeconds as the smooth time and no speed cap. velocity lives in the closure, so
        // it carries over between frames.
        Vector3 to = destination;
        Vector3 velocity = Vector3.zero;
        float duration = durationInSeconds;
        // This Loop has no duration; the update below decides when it finishes.
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        ab.onUpdate = (dt) => {
            obj.transform.position = Vector3.SmoothDamp(obj.transform.position, to, ref velocity, duration, Mathf.Infinity, dt);

            Vector3 diff = to - obj.transform.position;
            // Casting each axis of the gap to int truncates toward zero, so any gap under one unit
            // on every axis, such as (0.9, -0.5, 0), counts as arrived. obj stays where SmoothDamp
            // put it and is not snapped to destination.
            if ((int)diff.x == 0 && (int)diff.y == 0 && (int)diff.z == 0) {
                ab.Finish(false);
            }
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    //ROTATIONS
    public static AnimationBehavior LerpLocalRotationGameObject(GameObject obj, Vector3 destination, float durationInSeconds) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null)
            return null;

        // Lerps localEulerAngles component by component from the angles read now, so the turn
        // follows the numeric difference. Going from 350 to 10 on Z runs back through 340 degrees
        // rather than forward through 20. Lerp clamps, so after the duration the angles stay at
        // destination.
        Vector3 from = obj.transform.localEulerAngles;
        Vector3 to = destination;
        float duration = durationInSeconds;
        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = (dt) => {
            timer += dt;
            obj.transform.localEulerAngles = Vector3.Lerp(from, to, timer/duration);
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior LerpLocalPosGameObject(this GameObject obj, Vector3 destination, float durationInSeconds) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null)
            return null;

        // Extension that moves localPosition from its value at the call to destination over
        // durationInSeconds. obj must be non-null, since it is read here and every frame without a
        // check.
        Vector3 from = obj.transform.localPosition;
        Vector3 to = destination;
        float duration = durationInSeconds;
        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = (dt) => {
            timer += dt;
            obj.transform.localPosition = Vector3.Lerp(from, to, timer/duration);
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior PingPongLerpLocalPosGameObject(GameObject obj, Vector3 destination, float durationInSeconds) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null)
            return null;

        // Moves localPosition out to destination and back, one leg per durationInSeconds,
        // repeating without end. index 0 means outward and 1 means returning.
        Vector3 from = obj.transform.localPosition;
        Vector3 to = destination;
        float duration = durationInSeconds;
        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        ab.duration = duration;
        int index = 0;
        ab.onUpdate = (dt) => {
            timer += dt;
            if (index == 0) {
                obj.transform.localPosition = Vector3.Lerp(from, to, timer/duration);
            } 
            else {
                obj.transform.localPosition = Vector3.Lerp(to, from, timer/duration);
            }
            // On the frame a leg completes, the lerp is already clamped to the leg's end. The
            // direction then flips and the timer restarts at 0, dropping leftover time. For
            // example, with duration 1 and steps of 0.3, destination is reached at 1.2 and the
            // next frame is 0.3 into the return.
            if (timer >= duration) {
                if (index == 0) {
                    index = 1;
                }
                else {
                    index = 0;
                }
                timer = 0;
            }
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior LerpLocalScaleGameObject(this GameObject obj, Vector3 destination, float durationInSeconds) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null)
            return null;

        // Extension that scales from the localScale read now to destination over
        // durationInSeconds. Only the per-frame write checks obj, so obj must be non-null at the
        // call.
        Vector3 from = obj.transform.localScale;
        Vector3 to = destination;
        float duration = durationInSeconds;
        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = (dt) => {
            timer += dt;
            // A destroyed obj is skipped while the timer keeps running.
            if (obj != null)
                obj.transform.localScale = Vector3.Lerp(from, to, timer/duration);
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior PingPongLerpLocalScaleGameObject(GameObject obj, Vector3 destination, float durationInSeconds) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null)
            return null;

        // Uses the same out-and-back scheme as PingPongLerpLocalPosGameObject, applied to
        // localScale, and also drops leftover time at each turn.
        Vector3 from = obj.transform.localScale;
        Vector3 to = destination;
        float duration = durationInSeconds;
        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        ab.duration = duration;
        int index = 0;
        ab.onUpdate = (dt) => {
            timer += dt;
            if (index == 0) {
                obj.transform.localScale = Vector3.Lerp(from, to, timer/duration);
            } 
            else {
                obj.transform.localScale = Vector3.Lerp(to, from, timer/duration);
            }
            if (timer >= duration) {
                if (index == 0) {
                    index = 1;
                }
                else {
                    index = 0;
                }
                timer = 0;
            }
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    } 

    //SPRITE CHANGES
    public static AnimationBehavior SpriteChangeAnim(SpriteRenderer rend, Sprite[] sprites, float timeToChange, bool isLooping, Scene toAdd) {
        // Steps rend through sprites every timeToChange seconds, registering with the given scene
        // rather than the current one. toAdd and its AnimationManager are used without checks, so
        // the caller must pass a scene that has one. A null renderer or a null or empty array
        // returns null before anything changes.
        if (rend == null || sprites == null || sprites.Length < 1)
            return null;

        // The first sprite shows at once, so the first change comes only after one full interval.
        rend.sprite = sprites[0];
        int spriteIndex = 0;
        float timer = 0;
        AnimationBehavior ab = null;
        if (isLooping) {
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        }
        else {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            // A Once gets one interval per sprite; e.g. 4 sprites at 0.1 seconds make 0.4.
            ab.duration = sprites.Length * timeToChange;
        }
        ab.onUpdate = (dt) => {
            timer += dt;
            if (timer >= timeToChange) {
                spriteIndex++;
                // This overload wraps to the first sprite even when not looping; the overload
                // without a scene wraps only when looping.
                if (spriteIndex == sprites.Length) {
                    spriteIndex = 0;
                }
                rend.sprite = sprites[spriteIndex];
                // Subtracting instead of zeroing keeps leftover time, but at most one step happens
                // per frame. With interval 0.1, a frame of 0.25 advances one sprite and leaves
                // 0.15, so the next frame steps again.
                timer -= timeToChange;
            }
        };
        toAdd.AnimationManager.AddAnimation(ab);
        return ab;
    }

    /// <summary>
    /// Same stepping as the overload above, but registered with the current scene, with a scene,
    /// renderer and sprite check up front.
    /// </summary>
    public static AnimationBehavior SpriteChangeAnim(SpriteRenderer rend, Sprite[] sprites, float timeToChange, bool isLooping) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || rend == null || sprites == null || sprites.Length < 1)
            return null;

        rend.sprite = sprites[0];
        int spriteIndex = 0;
        float timer = 0;
        AnimationBehavior ab = null;
        if (isLooping) {
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        }
        else {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = sprites.Length * timeToChange;
        }
        ab.onUpdate = (dt) => {
            timer += dt;
            if (timer >= timeToChange) {
                spriteIndex++;
                // A Loop wraps to the first sprite; otherwise stepping back keeps the last sprite
                // showing when the end is reached.
                if (spriteIndex == sprites.Length) {
                    spriteIndex = isLooping ? 0 : spriteIndex - 1;
                }
                rend.sprite = sprites[spriteIndex];
                // Leftover time carries over here too, one step per frame at most.
                timer -= timeToChange;
            }
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    //if frame count == 0, animation will be infinite  otherwise its once
    public static AnimationBehavior SpriteChangeAnim_ProceedBackwards(SpriteRenderer rend, Sprite[] sprites, float timeToChange, int frameCount) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || rend == null || sprites == null || sprites.Length < 1)
            return null;

        // Plays sprites forward and then backward, repeatedly. frameCount 0 gives a Loop;
        // otherwise a Once whose duration counts frameCount intervals, e.g. 10 at 0.1 seconds is 1
        // second.
        rend.sprite = sprites[0];
        int spriteIndex = 0;
        float timer = 0;
        bool isForward = true;
        AnimationBehavior ab = null;
        if (frameCount == 0) {
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        }
        else {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = frameCount * timeToChange;
        }
        ab.onUpdate = (dt) => {
            timer += dt;
            if (timer >= timeToChange) {

                if (isForward) {
                    spriteIndex++;
                    // Overshooting the end clamps to the last index and turns around, so the last
                    // sprite stays for two intervals. With 3 sprites the order is 0, 1, 2, 2, 1,
                    // 0, 1, 2, 2, 1, 0 and so on.
                    if (spriteIndex == sprites.Length) {
                        spriteIndex = sprites.Length - 1;
                        isForward = false;
                    }
                }
                else {//backwards
                    spriteIndex--;
                    if (spriteIndex < 0) { //reached end its ok
                        spriteIndex = 1; //ignore the first one
                        isForward = true;
                    }
                }

                // The range check skips drawing an index that does not exist, such as 1 after the
                // turn when the array holds a single sprite.
                if (spriteIndex < sprites.Length && spriteIndex >= 0) {
                    rend.sprite = sprites[spriteIndex];
                }

                timer -= timeToChange;
            }
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    //ROTATIONS
    public static AnimationBehavior Rotate2DGameObject(GameObject obj, float speedAndDirection) {
        // Endless spin: with isLooping true, the float.MaxValue duration is never assigned.
        return Rotate2DGameObject(obj, speedAndDirection, float.MaxValue, true);
    }

    public static AnimationBehavior Rotate2DGameObject(GameObject obj, float speedAndDirection, float duration) {
        // Timed spin: a Once that lasts the given duration.
        return Rotate2DGameObject(obj, speedAndDirection, duration, false);
    }

    public static AnimationBehavior Rotate2DGameObject(GameObject obj, float speedAndDirection, float duration, bool isLooping) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null)
            return null;

        // Turns obj about its own Z axis by speedAndDirection degrees per second, scaled by each
        // frame's dt.
        AnimationBehavior ab = null;
        if (isLooping) {
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        }
        else {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = duration;
        }
        ab.onUpdate = (dt) => {
            // The sign is flipped, so a positive value gives a negative Z turn. That is clockwise
            // under a 2D camera looking along +Z; a negative value turns counterclockwise.
            obj.transform.Rotate(0f, 0f, -speedAndDirection * dt);
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior Rotate2DGameObject_AroundAPoint(GameObject obj, Vector3 rotPoint, float speedAndDirection, float duration, bool isLooping) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null)
            return null;

        AnimationBehavior ab = null;
        if (isLooping) {
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        }
        else {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = duration;
        }
        ab.onUpdate = (dt) => {
            // RotateAround takes rotPoint in world space and the world forward axis, so obj both
            // orbits the point and turns. It moves at speedAndDirection degrees per second, with
            // the same sign flip as Rotate2DGameObject.
            obj.transform.RotateAround(rotPoint, Vector3.forward, -speedAndDirection * dt);
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    /// <summary>
    /// Counts the number shown in tMesh from source to destination over duration, as a Once flagged
    /// with isCountAnim.
    /// </summary>
    public static AnimationBehavior CountAnimation(TextMesh tMesh, int source, int destination, float duration) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || tMesh == null)
            return null;

        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.isCountAnim = true;
        ab.duration = duration;
        ab.onUpdate = (dt) => {
            timer += dt;
            int transVal = 0;
            // Rounding away from source makes the number leave source on the first frame. From 0
            // to 10 at t 0.05, the lerp gives 0.5 and ceil shows 1; from 10 to 0 it gives 9.5 and
            // floor shows 9. Mathf.Lerp clamps t, so later frames hold destination.
            if (source < destination) {
                transVal = Mathf.CeilToInt(Mathf.Lerp(source, destination, timer / duration));
            }
            else {
                transVal = Mathf.FloorToInt(Mathf.Lerp(source, destination, timer / duration));
            }
            tMesh.text = transVal.ToString();
        };
        // onEnd and onTerminate both write destination, so the text finishes on the final number
        // in either case.
        ab.onEnd = () => {
            tMesh.text = destination.ToString();
        };
        ab.onTerminate = () => {
            tMesh.text = destination.ToString();
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior CountAnimation(TMPro.TextMeshPro tMesh, int source, int destination, float duration = 1f, string append = "") {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || tMesh == null)
            return null;
		
        // TextMeshPro version with the same rounding. It plays the digit roll sound once when the
        // behavior is built, if a sound manager exists.
        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        if (SoundManager.Instance != null)
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.DigitRoll);
        ab.isCountAnim = true;
        ab.duration = duration;
        ab.onUpdate = (dt) => {
            timer += dt;
            int transVal = 0;
            if (source < destination) {
                transVal = Mathf.CeilToInt(Mathf.Lerp(source, destination, timer / duration));
            }
            else {
                transVal = Mathf.FloorToInt(Mathf.Lerp(source, destination, timer / duration));
            }
            // append is left off while counting and added only by onEnd and onTerminate; e.g.
            // destination 250 with append " pts" ends as "250 pts".
            tMesh.SetText(transVal.ToString(), 0);
        };
        ab.onEnd = () => {
            tMesh.SetText((destination).ToString() + append, 0);
        };
        ab.onTerminate = () => {
            tMesh.SetText((destination).ToString() + append, 0);
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    //COLOR ANIMS
    public static AnimationBehavior LerpAlphaColorChange(TextMesh tMesh, Color source, Color destination, float duration) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || tMesh == null)
            return null;

        // Lerps only the red, green and blue channels from source to destination. The
        // three-argument Color constructor sets alpha to 1, so the text turns fully opaque
        // whatever alphas source and destination carry.
        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = (dt) => {
            //i think we just need rgb
            timer += dt;
            float t = timer/duration;
            float r = Mathf.Lerp(source.r, destination.r, t);
            float g = Mathf.Lerp(source.g, destination.g, t);
            float b = Mathf.Lerp(source.b, destination.b, t);
            tMesh.color = new Color(r, g, b);
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior LerpAlphaColorChange(SpriteRenderer sRend, Color source, Color destination, float duration) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || sRend == null)
            return null;

        // Same as the TextMesh overload above, for a SpriteRenderer: RGB is lerped and alpha is
        // set to 1 every frame.
        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = (dt) => {
            //i think we just need rgb
            timer += dt;
            float t = timer/duration;
            float r = Mathf.Lerp(source.r, destination.r, t);
            float g = Mathf.Lerp(source.g, destination.g, t);
            float b = Mathf.Lerp(source.b, destination.b, t);
            sRend.color = new Color(r, g, b);
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior LerpAlphaColorChange(SpriteRenderer sRend, float source, float destination, float duration) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || sRend == null)
            return null;

        // Fades only the alpha from source to destination over duration. Reading the color each
        // frame keeps any RGB change made by other code.
        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = (dt) => {
            timer += dt;
            Color color = sRend.color;
            color.a = Mathf.Lerp(source, destination, timer/duration);
            sRend.color = color;
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior LerpAlphaColorChange(SVGImporter.SVGRenderer sRend, float source, float destination, float duration, bool isLooping = false) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || sRend == null)
            return null;

        // Alpha fade on an SVGRenderer; with isLooping it bounces between the two values, one leg
        // per duration.
        float timer = 0;
        AnimationBehavior ab = null;
        if (isLooping) {
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        }
        else {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = duration;
        }
        ab.duration = duration;
        ab.onUpdate = (dt) => {
            timer += dt;
            Color color = sRend.color;
            color.a = Mathf.Lerp(source, destination, timer/duration);
            sRend.color = color;

            // At the end of a leg the endpoints swap and the timer restarts, so 0 to 1 over 0.5
            // seconds is followed by 1 back to 0. Time past duration on that frame is dropped.
            if (isLooping && timer >= duration) {
                float temp = source;
                source = destination;
                destination = temp;
                timer = 0;
            }
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior LerpAlphaColorChange(TextMesh sRend, float source, float destination, float duration) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || sRend == null)
            return null;

        // One-way TextMesh alpha fade, with the same per-frame read of the current color.
        float timer = 0;
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = (dt) => {
            timer += dt;
            Color color = sRend.color;
            color.a = Mathf.Lerp(source, destination, timer/duration);
            sRend.color = color;
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior LerpAlphaColorChange(TMPro.TextMeshPro sRend, float source, float destination, float duration, bool isLooping = false) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || sRend == null)
            return null;

        // TextMeshPro alpha fade, with the same optional bounce as the SVG overload.
        float timer = 0;
        AnimationBehavior ab = null;
        if (isLooping) {
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        }
        else {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = duration;
        }
        ab.duration = duration;
        ab.onUpdate = (dt) => {
            timer += dt;
            Color color = sRend.color;
            color.a = Mathf.Lerp(source, destination, timer/duration);
            sRend.color = color;

            if (isLooping && timer >= duration) {
                float temp = source;
                source = destination;
                destination = temp;
                timer = 0;
            }
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior LerpAlphaColorChange(SpriteRenderer sRend, float source, float destination, float duration, bool isLooping) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || sRend == null)
            return null;

        // SpriteRenderer alpha fade with an optional bounce; the Loop branch sets no duration.
        float timer = 0;
        AnimationBehavior ab = null;
        if (isLooping) {
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        }
        else {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = duration;
        }
        ab.onUpdate = (dt) => {
            timer += dt;
            Color color = sRend.color;
            color.a = Mathf.Lerp(source, destination, timer/duration);
            sRend.color = color;

            if (isLooping && timer >= duration) {
                float temp = source;
                source = destination;
                destination = temp;
                timer = 0;
            }
        };
        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    /// <summary>
    /// Pulses an SVG renderer's alpha as |sin(timer)|, with timer advancing speed per second. The
    /// alpha goes from 0 to 1 and back every π / speed seconds, about 0.45 seconds at the default
    /// 7. A duration of exactly float.MaxValue selects a Loop; any other value selects a Once with
    /// that duration.
    /// </summary>
    public static AnimationBehavior FlickerColorAlpha(SVGImporter.SVGRenderer sRend, float speed = 7f, float duration = float.MaxValue) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || sRend == null)
            return null;

        // onEnd puts back the alpha read here.
        float initialAlpha = sRend.color.a;

        float timer = 0;
        AnimationBehavior ab = null; 
        if (duration == float.MaxValue)
        {
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        }
        else
        {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = duration;
        }

        ab.onUpdate = (dt) => {
            timer += dt*speed;
            if (sRend != null)
            {
                Color color = sRend.color;
                // The pulse does not use initialAlpha, so its peaks are at full opacity even for a
                // renderer that started faded.
                color.a = Mathf.Abs(Mathf.Sin(timer));
                sRend.color = color;
            }
        };

        ab.onEnd = () => {
            if (sRend != null)
            {
                Color color = sRend.color;
                color.a = initialAlpha;
                sRend.color = color;
            }
        };

        // onTerminate sets the whole color to white, replacing any tint as well as alpha, while
        // onEnd restores only the alpha.
        ab.onTerminate = () => {
            if (sRend != null)
            {
                sRend.color = Color.white;
            }
        };

        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior FlickerColorAlpha(SpriteRenderer sRend, float speed) {
        // Looping flicker; the 0 duration goes unused because the Loop branch does not assign it.
        return FlickerColorAlpha(sRend, speed, 0, true);
    }

    public static AnimationBehavior FlickerColorAlpha(SpriteRenderer sRend, float speed, float duration) {
        // Timed flicker as a Once with the given duration.
        return FlickerColorAlpha(sRend, speed, duration, false);
    }

    public static AnimationBehavior FlickerColorAlpha(SpriteRenderer sRend, float speed, float duration, bool isLooping) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || sRend == null)
            return null;

        // SpriteRenderer flicker with the same |sin| pulse. Only onEnd restores the alpha read
        // here; no onTerminate is set.
        float initialAlpha = sRend.color.a;

        float timer = 0;
        AnimationBehavior ab = null; 
        if (isLooping) {
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        }
        else
        {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = duration;
        }

        ab.onUpdate = (dt) => {
            timer += dt*speed;
            if (sRend != null)
            {
                Color color = sRend.color;
                color.a = Mathf.Abs(Mathf.Sin(timer));
                sRend.color = color;
            }
        };

        ab.onEnd = () => {
            if (sRend != null)
            {
                Color color = sRend.color;
                color.a = initialAlpha;
                sRend.color = color;
            }
        };

        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior FlickerColorAlpha(TMPro.TextMeshPro tmPro, float speed, float duration, bool isLooping) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || tmPro == null)
            return null;

        // TextMeshPro flicker with the same pulse, restoring the alpha read here in onEnd.
        float initialAlpha = tmPro.color.a;

        float timer = 0;
        AnimationBehavior ab = null; 
        if (isLooping) {
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        }
        else
        {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = duration;
        }

        ab.onUpdate = (dt) => {
            timer += dt*speed;
            if (tmPro != null)
            {
                Color color = tmPro.color;
                color.a = Mathf.Abs(Mathf.Sin(timer));
                tmPro.color = color;
            }
        };

        ab.onEnd = () => {
            if (tmPro != null)
            {
                Color color = tmPro.color;
                color.a = initialAlpha;
                tmPro.color = color;
            }
        };

        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    public static AnimationBehavior FlickerColorAlpha(TextMesh tMesh, float speed, float duration) {
        if (SceneManager.Instance == null)
            return null;

        Scene currentScene = SceneManager.Instance.CurrentScene;
        if (currentScene == null || currentScene.AnimationManager == null || tMesh == null)
            return null;

        float initialAlpha = tMesh.color.a;

        float timer = 0;
        // A Once lasting the given duration; onEnd then restores the starting alpha.
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once); 
        ab.duration = duration;
        ab.onUpdate = (dt) => {
            // timer is scaled by speed and not divided by duration, so duration does not change
            // the pulse rate.
            timer += dt*speed;
            if (tMesh != null)
            {
                Color color = tMesh.color;
                color.a = Mathf.Abs(Mathf.Sin(timer));
                tMesh.color = color;
            }
        };

        ab.onEnd = () => {
            if (tMesh != null)
            {
                Color color = tMesh.color;
                color.a = initialAlpha;
                tMesh.color = color;
            }
        };

        currentScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
}
