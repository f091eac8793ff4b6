/*
 * Requests a Game Center token and routes the reply, which arrives through a static callback, back
 * to the instance that asked. Each instance takes a distinct id from a static counter and
 * registers itself in a static map under that id. The static callback looks the instance up, hands
 * it the token and removes the entry.
 */
using AOT;
using System;
using System.Collections.Generic;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class GameCenter {
    private static int instanceCounter;
    private static readonly IDictionary<int, GameCenter> instanceMap;
    private static readonly OnReceiveTokenCallback onReceiveTokenCallback;

    private delegate void OnReceiveTokenCallback(int instanceId, string token);

    private readonly int instanceId;
    private Action<string> response;

    static GameCenter() {
      instanceMap = new Dictionary<int, GameCenter>();
      onReceiveTokenCallback = OnReceiveToken;
    }

    public GameCenter() {
      instanceId = instanceCounter++;
    }

    public void RequestToken(Action<string> response) {
      this.response = response;
      // Registration must come before the call below. _generateGCToken calls back synchronously,
      // so OnReceiveToken would otherwise find no entry.
      instanceMap[instanceId] = this;
      _generateGCToken(instanceId, onReceiveTokenCallback);
    }

    private void CallResponse(string token) {
      if (response != null) response(token);
    }

    [MonoPInvokeCallback(typeof(OnReceiveTokenCallback))]
    public static void OnReceiveToken(int instanceId, string token) {
      // The dictionary indexer throws if the id is not registered. The response runs before the
      // entry is removed.
      instanceMap[instanceId].CallResponse(token);
      instanceMap.Remove(instanceId);
    }

    private static void _generateGCToken(int instanceId, OnReceiveTokenCallback callback) {
      // Invokes the callback immediately on the calling thread with an empty token.
      callback(instanceId, string.Empty);
    }
  }
}
