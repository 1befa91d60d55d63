/*
 * Animates the number on a label from one value to the next, queuing further targets so that each
 * runs as its own tween after the previous one ends. AddCount queues a target and starts it at
 * once if no tween is running. When a tween finishes, OnUpdate takes the next queued target
 * through SetStartToCurrentValue and then raises OnCompleteEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TweenCount : UITweener
{
	public delegate void OnCompleteHandler();
	public event OnCompleteHandler OnCompleteEvent;

	public UILabel countLabel;
	public string stringFormat;
	public float	from  = 0;
	public float	to    = 0;
	private int count = 0;
	private bool isFinish = false;
	private Queue<int> countQueue = new Queue<int>();

	public int Count
	{
		set{
			count = value;
			if (countLabel != null){
				// Zero is always shown as "0", whatever stringFormat holds.
				countLabel.text = (count == 0) ? "0" : count.ToString(stringFormat);
			}
		}

		get{ return count;}
	}

	public void Init(){
		from  = 0;
		to    = 0;
		count = 0;
		// Marking the counter as finished makes the next AddCount start its tween immediately
		// instead of waiting in the queue.
		isFinish = true;
		countQueue.Clear();
	}

	public override void SetStartToCurrentValue(){
		from = count;
		if (0 < countQueue.Count){
			to    = countQueue.Dequeue();
			ResetToBeginning();
			enabled = true;
			isFinish = false;
		}
		else{
			to = count;
		}
		Count = count;
	}

	public void AddCount(int count)
	{
		countQueue.Enqueue(count);

		if (isFinish) {
			SetStartToCurrentValue();	
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { 
		// Linear blend truncated to int: with from 10, to 20 and factor 0.55, the label shows 15.
		Count = (int)(from * (1 - factor) + to * factor); 

		if (isFinished) {
			isFinish = isFinished;
			SetStartToCurrentValue();

			if (OnCompleteEvent != null){
				OnCompleteEvent();
			}
		}
	}

	static public TweenCount Begin (GameObject go, float duration)
	{
		TweenCount comp = UITweener.Begin<TweenCount>(go, duration);
		
		if (duration <= 0f) 
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}

		return comp;
	}
}
