/*
 * Models a profile that Newtonsoft.Json maps to JSON names set by attributes. Name, DqTime and
 * Status raise change notifications through ObservableObject. Key, JiQiMa and VipLevel are set
 * without any notification.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;

public sealed class UserProfile : ObservableObject
{
	private string _key;

	private string _jiQiMa;

	/// <summary>
	/// The attributes sit on private fields, so Newtonsoft writes "uname_" and "dqtime" straight
	/// into them, bypassing the lowercasing and events in the setters.
	/// </summary>
	[JsonProperty("uname_")]
	private string _name;

	[JsonProperty("dqtime")]
	private DateTime _dqTime;

	private int _status;

	private int _vipLevel;

	[JsonProperty("keycode")]
	public string Key
	{
		get
		{
			return _key;
		}
		set
		{
			_key = value;
		}
	}

	[JsonProperty("jiqima")]
	public string JiQiMa
	{
		get
		{
			return _jiQiMa;
		}
		set
		{
			_jiQiMa = value;
		}
	}

	public string Name
	{
		get
		{
			return _name;
		}
		set
		{
			// The value is lowercased before it is compared, and null stays null. After "Bob" is
			// stored as "bob", setting "BOB" raises no event.
			SetProperty(ref _name, value?.ToLower(), StringResources.GetString(-1988395611));
		}
	}

	public int VipLevel
	{
		get
		{
			return _vipLevel;
		}
		set
		{
			_vipLevel = value;
		}
	}

	public DateTime DqTime
	{
		get
		{
			return _dqTime;
		}
		set
		{
			// Events fire only on a real change, with the changing event raised before the field
			// is written. The args objects come from shared caches.
			if (!global::System.Collections.Generic.EqualityComparer<DateTime>.Default.Equals(_dqTime, value))
			{
				OnPropertyChanging(PropertyChangingArgs.PropertyChangingArgs13);
				_dqTime = value;
				OnPropertyChanged(PropertyChangedArgsCache.PropertyChangedArgs13);
			}
		}
	}

	public int Status
	{
		get
		{
			return _status;
		}
		set
		{
			if (!global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(_status, value))
			{
				OnPropertyChanging(PropertyChangingArgs.PropertyChangingArgs14);
				_status = value;
				OnPropertyChanged(PropertyChangedArgsCache.PropertyChangedArgs14);
			}
		}
	}
}
