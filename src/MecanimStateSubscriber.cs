/*
 * Lets code register callbacks for Mecanim state enter and exit events and for sub-state-machine
 * enter and exit events, each keyed by Animator.StringToHash of a name. Each Subscribe method
 * folds further handlers for the same name into one multicast delegate. Each override looks up the
 * hash that Unity passes and invokes that delegate. State callbacks are matched against
 * fullPathHash, so the name given must be the layer-qualified path, such as "Base Layer.Idle"; a
 * bare state name never matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class MecanimStateSubscriber : StateMachineBehaviour
{
    public delegate void HandleStateEnter(Animator animator, AnimatorStateInfo stateInfo);
    /// <summary>
    /// Holds one entry per hashed name, and the value may be a multicast delegate.
    /// </summary>
    private Dictionary<int, HandleStateEnter> subscribers_StateEnter = new Dictionary<int, HandleStateEnter>();

    public delegate void HandleStateExit(Animator animator, AnimatorStateInfo stateInfo);
    private Dictionary<int, HandleStateExit> subscribers_StateExit = new Dictionary<int, HandleStateExit>();

    public delegate void HandleStateMachineEnter(Animator animator);
    private Dictionary<int, HandleStateMachineEnter> subscribers_StateMachineEnter = new Dictionary<int, HandleStateMachineEnter>();

    public delegate void HandleStateMachineExit(Animator animator);
    private Dictionary<int, HandleStateMachineExit> subscribers_StateMachineExit = new Dictionary<int, HandleStateMachineExit>();

    public void SubscribeToStateEnter(HandleStateEnter stateEnter, string stateName)
    {
        int hudName = Animator.StringToHash(stateName);

        if(!subscribers_StateEnter.ContainsKey(hudName))
        {
            subscribers_StateEnter.Add(hudName, stateEnter);
        }
        else
        {
            // Combining with + appends the handler, so registering the same handler twice makes it
            // run twice per event.
            subscribers_StateEnter[hudName] = subscribers_StateEnter[hudName] + stateEnter;
        }
    }

    public void SubscribeToStateExit(HandleStateExit stateExit, string stateName)
    {
        int hudName = Animator.StringToHash(stateName);

        if(!subscribers_StateExit.ContainsKey(hudName))
        {
            subscribers_StateExit.Add(hudName, stateExit);
        }
        else
        {
            subscribers_StateExit[hudName] = subscribers_StateExit[hudName] + stateExit;
        }
    }

    public void SubscribeToStateMachineEnter(HandleStateMachineEnter stateEnter, string stateName)
    {
        int hudName = Animator.StringToHash(stateName);

        if (!subscribers_StateMachineEnter.ContainsKey(hudName))
        {
            subscribers_StateMachineEnter.Add(hudName, stateEnter);
        }
        else
        {
            subscribers_StateMachineEnter[hudName] = subscribers_StateMachineEnter[hudName] + stateEnter;
        }
    }

    public void SubscribeToStateMachineExit(HandleStateMachineExit stateExit, string stateName)
    {
        int hudName = Animator.StringToHash(stateName);

        if (!subscribers_StateMachineExit.ContainsKey(hudName))
        {
            subscribers_StateMachineExit.Add(hudName, stateExit);
        }
        else
        {
            subscribers_StateMachineExit[hudName] = subscribers_StateMachineExit[hudName] + stateExit;
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(subscribers_StateEnter.ContainsKey(stateInfo.fullPathHash))
        {
            // Invokes every handler combined for this state in registration order; if one throws,
            // the handlers after it do not run.
            subscribers_StateEnter[stateInfo.fullPathHash](animator, stateInfo);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(subscribers_StateExit.ContainsKey(stateInfo.fullPathHash))
        {
            subscribers_StateExit[stateInfo.fullPathHash](animator, stateInfo);
        }
    }

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        if (subscribers_StateMachineEnter.ContainsKey(stateMachinePathHash))
        {
            // stateMachinePathHash identifies the sub-state machine, so the subscribed name must
            // hash to that same path for the entry to be found.
            subscribers_StateMachineEnter[stateMachinePathHash](animator);
        }
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        if (subscribers_StateMachineExit.ContainsKey(stateMachinePathHash))
        {
            subscribers_StateMachineExit[stateMachinePathHash](animator);
        }
    }
}
