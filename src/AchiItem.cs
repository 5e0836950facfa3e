/*
 * Shows one achievement entry. Awake finds the icon, lock, title, description and prize children
 * by name once, so Awake must run before Setup or update. Setup writes all texts, while update
 * only switches visibility.
 */
using System;
using UnityEngine;
using Drakkar.TextBox;

[Serializable]
public class AchiItem : MonoBehaviour
{
	internal Renderer icon = null;
	internal Renderer lucc = null;
	internal CCText title = null;
	internal CCText desc = null;
	internal CCText prizeText;
	internal Transform _transform = null;
	internal GameObject prize;

	private void Awake ()
	{
		_transform = transform;
		icon = transform.Find ("icon").renderer;
		lucc = transform.Find ("Lock").renderer;
		title = transform.Find ("title").GetComponent<CCText> ();
		desc = transform.Find ("desc").GetComponent<CCText> ();

		prize = transform.Find ("Prize").gameObject;
		prizeText = prize.transform.Find ("prizeText").GetComponent<CCText> ();
	}

	public void Setup (bool active, string tit, string des, string price)
	{
		// When active, the icon shows and the lock and prize block hide; otherwise the reverse.
		icon.enabled = active;
		lucc.enabled = !active;
		prizeText.Text = price;
		prize.SetActive (!active);
		title.Text = tit;
		desc.Text = des;
	}

	public void update (bool active)
	{
		icon.enabled = active;
		lucc.enabled = !active;
		prize.SetActive (!active);
	}
}
