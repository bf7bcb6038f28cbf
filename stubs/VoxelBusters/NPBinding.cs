// Stands in for Voxel Busters Native Plugins NPBinding/NPSettings/UI: the binding object that runs the deferred plug-in callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public class NPBinding : MonoBehaviour
	{
		static NPBinding _instance;
		static readonly Billing _billing = new Billing();
		static readonly NotificationService _notificationService = new NotificationService();
		static readonly UI _ui = new UI();
		static readonly List<Action> _pending = new List<Action>();

		public static Billing Billing { get { return _billing; } }
		public static NotificationService NotificationService { get { return _notificationService; } }
		public static UI UI { get { return _ui; } }

		// Queues a plug-in answer for the next frame (the binding's Update).
		internal static void Post(Action action)
		{
			if (!_instance)
			{
				GameObject go = new GameObject("NPBinding");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<NPBinding>();
			}
			_pending.Add(action);
		}

		void Update()
		{
			Action[] actions = _pending.ToArray();
			_pending.Clear();
			foreach (Action action in actions) action();
		}
	}

	public class NPSettings : ScriptableObject
	{
		static NPSettings _instance;

		[SerializeField] BillingSettings m_billingSettings = new BillingSettings();

		// The product list ships as Resources/NPSettings.json ({"m_billingSettings":{"m_products":[...]}}).
		public static BillingSettings Billing
		{
			get
			{
				if (_instance == null) _instance = Resources.Load<NPSettings>("NPSettings");
				return _instance.m_billingSettings;
			}
		}
	}

	[Serializable]
	public class BillingSettings
	{
		[SerializeField] BillingProduct[] m_products = new BillingProduct[0];

		public BillingProduct[] Products { get { return m_products; } }
	}

	public class UI
	{
		public delegate void AlertDialogCompletion(string _buttonPressed);

		// No dialog can be shown here: the alert is logged and no button is ever pressed.
		public void ShowAlertDialogWithSingleButton(string title, string message, string button, AlertDialogCompletion onCompletion)
		{
			Debug.Log("[NPBinding.UI] Alert: " + title + " | " + message + " [" + button + "]");
		}
	}
}
