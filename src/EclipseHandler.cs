/*
 * Tints registered materials according to the loaded level, through a small state machine held by
 * a lazily created singleton. Outside the level editor, SetLevel reads the level number from the
 * shared load parameters and installs a state: levels 38 to 40 follow a colour driven by
 * ResourceManager progress, and every other level gets constant white. Update forwards to the
 * current state, and the animated states rewrite the RGB of each material in AffectedMaterials
 * while keeping its alpha. When the scenario sends an eclipsedone command, the progressive state
 * hands over to a five-second fade to white, which then settles into a constant white state.
 */
using UnityEngine;
using System.Collections.Generic;

public class EclipseHandler 
{
    /// <summary>
    /// Shared by all states, which iterate it on enter and update. SetLevel replaces it with a new
    /// empty list, so materials must register again after each level load.
    /// </summary>
    public List<Material>           AffectedMaterials = new List<Material>();
    
    /// <summary>
    /// Starts idle, so Update and RegisterMaterial calls made before the first SetLevel change no
    /// colours.
    /// </summary>
    State                           mCurrentState = new StateIdle();
    
    /// <summary>
    /// Private, so the only instance is the one Instance() creates on its first call.
    /// </summary>
    EclipseHandler(){}
    static EclipseHandler           mInstance = null;
    public static EclipseHandler Instance()
    {
        if (mInstance == null)
        {
            mInstance = new EclipseHandler();
        }
        return mInstance;
    }
    
    /// <summary>
    /// The old state's LeaveState runs before the swap so it can unregister its scenario command.
    /// The new state's EnterState runs after, so it can paint the materials at once. A null state
    /// is skipped on either side.
    /// </summary>
    void ChangeState( State newState )
    {
        if (mCurrentState != null)
        {
            mCurrentState.LeaveState( this );
        }
        
        mCurrentState = newState;
        
        if (mCurrentState != null)
        {
            mCurrentState.EnterState( this );
        }
    }
    
    /// <summary>
    /// The level argument is ignored; the choice is made from the level number in the shared load
    /// parameters.
    /// </summary>
    public static void OnLevelWasLoaded(int level) 
    {
        Instance().SetLevel();
    }
    
    public void SetLevel()
    {
        // In the level editor, both the state and the material list are kept as they were.
        if (ConfigSwitcher.LevelDesign.IsLevelEditor)
        {
            return;    
        }
        
        // Replaced before the state change, so the new state's EnterState finds no materials and
        // colours are applied as materials register.
        AffectedMaterials = new List<Material>();
        Color destColorDay = new Color( 173f / 255f, 193f / 255f, 253f / 255f ); 
        Color destColorNight = new Color( 71f / 255f, 101f / 255f, 185f / 255f  );
        
        ParamsObject param = LoadLevelHelper.GetOrCreateParamObject();
        
        switch (param.mLevelToLoad)
        {
            // eclipse
            case 38 :
                // Runs from 30% to 70% of the way from white towards the day colour. For red, that
                // is 1 + (173/255 - 1) * 0.3 ≈ 0.903 at the start and ≈ 0.775 at the end.
                ChangeState( 
                            new StateProgressiveColor( Color.Lerp( Color.white, destColorDay, 0.3f), 
                                                       Color.Lerp( Color.white, destColorDay, 0.7f)));
                break;
            case 39 :
                // Runs from 60% of the way to the full day colour, so it starts slightly lighter
                // than level 38 ends.
                ChangeState( 
                            new StateProgressiveColor( Color.Lerp( Color.white, destColorDay, 0.6f), 
                                                       Color.Lerp( Color.white, destColorDay, 1.0f)));
                break;
            case 40 :
                // Goes from the full day colour to the night colour.
                ChangeState( 
                            new StateProgressiveColor( destColorDay, destColorNight));
                break;
            default:
                // Every other level shows plain white.
                ChangeState( new StateConstantColor( Color.white ));
                break;
        };
    }
    
    public void RegisterMaterial( Material material )
    {
        AffectedMaterials.Add( material );
        // The new material takes the current state's colour straight away instead of waiting for
        // the next Update.
        mCurrentState.MaterialAdded( this, material );
    }
    
    public void UnregisterMaterial( Material material )
    {
        // Only takes the material out of the list; its current colour is left as it is.
        AffectedMaterials.Remove( material );
    }
    
    public void Update()
    {
        mCurrentState.Update( this );
    }
    
    /// <summary>
    /// Scenario callback registered by the progressive state; commands that are not Simple are
    /// ignored.
    /// </summary>
    void EclipseTerminated(ScenarioManager.ScenarioCommand command)
    {
        ScenarioManager.ScenarioCommand.Simple s = command as ScenarioManager.ScenarioCommand.Simple;
        if (s == null)
        {
            return;
        }
        // Matched case-insensitively by lower-casing the action.
        if (s.Action.ToLower() == "eclipsedone")
        {
            mCurrentState.EclipseTerminated( this );
            // The sound plays on every matching command, even when the current state ignores it.
            AudioManager.PlaySFX("PR_Victory");
        }
    }

// state machine
    
    interface State
    {
        /// <summary>
        /// Called right after the state becomes current.
        /// </summary>
        void EnterState( EclipseHandler eh );
        
        void Update( EclipseHandler eh );
        
        /// <summary>
        /// Called just before another state replaces this one.
        /// </summary>
        void LeaveState( EclipseHandler eh );
        
        /// <summary>
        /// Called when a material is registered, after it has been added to the list.
        /// </summary>
        void MaterialAdded( EclipseHandler eh, Material material );
        
        /// <summary>
        /// Called on the scenario's eclipsedone command.
        /// </summary>
        void EclipseTerminated( EclipseHandler eh );                
    }



// no background anim
    class StateIdle: State
    {
        public void EnterState( EclipseHandler eh )
        {
        }
        
        public void Update( EclipseHandler eh )
        {
        }
        
        public void LeaveState( EclipseHandler eh )
        {
        }
        
        public void MaterialAdded( EclipseHandler eh, Material material )
        {
        }
        
        public void EclipseTerminated( EclipseHandler eh )                
        {
        }
    }

// constant color
    class StateConstantColor: State
    {
        Color                   color = new Color(1, 1, 1, 1 );
        
        public StateConstantColor( Color color )
        {
            this.color = color;
        }
        
        public void EnterState( EclipseHandler eh )
        {
            foreach (Material material in eh.AffectedMaterials )
            {
                // Only RGB is taken from the state colour; each material keeps its own alpha.
                material.color = new Color( color.r, color.g, color.b, material.color.a );        
            }
        }
        
        public void Update( EclipseHandler eh )
        {
        }
        
        public void LeaveState( EclipseHandler eh )
        {
        }
        
        public void MaterialAdded( EclipseHandler eh, Material material )
        {
            // Unlike EnterState, this assigns the whole colour, alpha included.
            material.color = color;
        }
        
        public void EclipseTerminated( EclipseHandler eh )                
        {
        }
    }

// progressive eclipse
    class StateProgressiveColor : State
    {
        /// <summary>
        /// Set once the eclipsedone callback is registered, so it is registered at most once and
        /// unregistered only if it was registered.
        /// </summary>
        bool addedToScenario = false;
        
        Color start = new Color(1, 1, 1, 1);
        Color end   = new Color(1, 1, 1, 1);
        
        public StateProgressiveColor( Color start, Color end )
        {
            this.start = start;
            this.end   = end;
        }
        
        Color CurrentColor()
        {
            // Blends each channel linearly by the progress value, which is not clamped here. With
            // level 40 and progress 0.5, red is (71 - 173) / 255 * 0.5 + 173 / 255 = 122/255.
            // Alpha is left at 0, but callers copy only RGB.
            float progress = ResourceManager.Instance().GetProgress();
            return new Color { 
                                r = (end.r - start.r)*progress + start.r, 
                                g = (end.g - start.g)*progress + start.g, 
                                b = (end.b - start.b)*progress + start.b };        
        }
        
        public void EnterState( EclipseHandler eh )
        {
            // Paints the materials immediately rather than waiting for the first frame.
            Update( eh );
        }
        
        public void Update( EclipseHandler eh )
        {
            // Registration waits until a scenario is active, so it is retried on every Update
            // until then.
            if (!addedToScenario  && ScenarioManager.ScenarioActivated)
            {
                ScenarioManager.RegisterCommand( new ScenarioManager.ScenarioCommandDelegate( eh.EclipseTerminated ) );
                addedToScenario = true;
            }
            
            Color newColor = CurrentColor();
            foreach (Material material in eh.AffectedMaterials )
            {
                material.color = new Color( newColor.r, newColor.g, newColor.b, material.color.a );        
            }
        }
        
        public void LeaveState( EclipseHandler eh )
        {
            if (addedToScenario)
            {
                // A new delegate over the same handler method is passed for removal.
                ScenarioManager.UnregisterCommand( new ScenarioManager.ScenarioCommandDelegate( eh.EclipseTerminated ) );
            }
        }
        
        public void MaterialAdded( EclipseHandler eh, Material material )
        {
            Color newColor = CurrentColor();
            material.color = new Color( newColor.r, newColor.g, newColor.b, material.color.a );
        }
        
        public void EclipseTerminated( EclipseHandler eh )                
        {
            // The fade starts from the colour shown at this moment and lasts five seconds.
            // ChangeState runs this state's LeaveState, so the scenario callback is unregistered
            // from within its own call.
            eh.ChangeState( new StateTerminateEclipse( CurrentColor(), 5f ) );
        }
    }

// terminating eclipse
    class StateTerminateEclipse : State
    {
        Color       start = new Color(1, 1, 1, 1);
        /// <summary>
        /// The constructor never sets end, so the fade always ends at white.
        /// </summary>
        Color       end   = new Color(1, 1, 1, 1);
        Timer       timer = new Timer();
        float       duration = 1f;
        
        public StateTerminateEclipse( Color start, float duration )
        {
            this.start = start;
            this.duration = duration;
        }
        
        Color CurrentColor()
        {
            // This is the elapsed time over the duration, capped at 1. With five seconds, 2.5 s
            // gives 0.5 and anything past 5 s gives 1.
            float progress = ((timer.getTime() / duration) > 1f)? 1f : (timer.getTime() / duration);
            return new Color { 
                                r = (end.r - start.r)*progress + start.r, 
                                g = (end.g - start.g)*progress + start.g, 
                                b = (end.b - start.b)*progress + start.b };        
        }
        
        public void EnterState( EclipseHandler eh )
        {
            // The timer starts here, so the fade is measured from the state change; materials are
            // first set to the start colour.
            timer.startTime();
            foreach (Material material in eh.AffectedMaterials)
            {
                material.color = new Color( start.r, start.g, start.b, material.color.a );
            }
        }
        
        public void Update( EclipseHandler eh )
        {
            timer.Update();
            
            Color newColor = CurrentColor();
            foreach (Material material in eh.AffectedMaterials )
            {
                material.color = new Color( newColor.r, newColor.g, newColor.b, material.color.a );        
            }
            
            // Once the time passes the duration, the state settles into a constant end colour,
            // whose EnterState paints it again with alphas kept.
            if (timer.getTime() > duration)
            {
                eh.ChangeState( new StateConstantColor( end ) );
            }
        }
        
        public void LeaveState( EclipseHandler eh )
        {
        }
        
        public void MaterialAdded( EclipseHandler eh, Material material )
        {
            Color newColor = CurrentColor();
            material.color = new Color( newColor.r, newColor.g, newColor.b, material.color.a );
        }
        
        public void EclipseTerminated( EclipseHandler eh )                
        {
        }
    }
    
}
