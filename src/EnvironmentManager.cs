/*
 * Picks the next game environment by weighted random choice. A weight grows by one each time its
 * environment is skipped and drops to 0 when it is chosen, so an environment cannot come up twice
 * in a row unless it is forced. When ForceNextEnvironment is set, it overrides the roll once and
 * is then cleared, and the weights still update from that choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class EnvironmentManager {
  public static GameEnvironment CurrentEnvironment;

  public static GameEnvironment? ForceNextEnvironment { get; set; }

  public static GameEnvironment ReturnEnvAfterSecret;

  static readonly Dictionary<GameEnvironment, int> environmentWeights =  new Dictionary<GameEnvironment, int> {
    { GameEnvironment.Grass, 1 },
    { GameEnvironment.Ice, 1 },
    { GameEnvironment.Lava, 1 },
    { GameEnvironment.Space, 1 }
  };

  public static void SwitchToNextEnvironment() {
    List<GameEnvironment> environmentsAvailToSwitch = new List<GameEnvironment>();
    
    // Each environment is added to the list once per weight point; with Grass 2, Ice 0, Lava 2 and
    // Space 2, the list has six entries and Ice cannot be drawn.
    foreach (KeyValuePair<GameEnvironment, int> environmentWeight in environmentWeights) {
      for (int i = 0; i < environmentWeight.Value; i++) {
        environmentsAvailToSwitch.Add(environmentWeight.Key);
      }
    }
    
    if (ForceNextEnvironment != null) {
      CurrentEnvironment = (GameEnvironment)ForceNextEnvironment;

      ForceNextEnvironment = null;
    } else {
      // The integer Range excludes its upper bound, so the index always falls inside the list.
      CurrentEnvironment = environmentsAvailToSwitch[UnityEngine.Random.Range(0, environmentsAvailToSwitch.Count)];
    }
    
    // The keys are copied to an array so that the dictionary can be written inside the loop.
    foreach (GameEnvironment environment in environmentWeights.Keys.ToArray()) {
      if (environment == CurrentEnvironment) {
        environmentWeights[environment] = 0;
      } else {
        environmentWeights[environment] = environmentWeights[environment] + 1;
      }
    }
  }
}
