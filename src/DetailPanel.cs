/*
 * Shows a detail view for a chessman and fills it from the piece's data. showDetail activates the
 * panel and has DetailRenderer write stars, avatar, artist sprite, description rows and
 * type-specific labels and icons. It then fades the panel and its description panel in, and only
 * afterwards enables the back button's collider. Releasing the back button, through
 * UEHDetailPanelBackButton, disables that collider, fades both panels out and deactivates the
 * panel once the fade finishes. DetailRenderer's static methods build the description rows as new
 * GameObjects under a UITable on every call. ButtonInfo is a separate holder of a dialog button's
 * colour, callback and text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DetailPanel: DCBase
{
	/// <summary>
	/// Every eighth completed hide also calls Resources.UnloadUnusedAssets; performTimes counts
	/// hides since the last unload.
	/// </summary>
	private const int MaxPerformTimes = 8;
	public UIPanel panel;
	public UIPanel descPanel;
	public UIWidget backButtonSprite;
	
	// image
	public UISprite artist;
	public UITexture avatar;
	
	//tag icon
	public UISprite typeIcon;
	public UISprite combatIcon;
	public UISprite attrIcon0;
	public UISprite attrIcon1;
	//tag label
	public UILabel orderLabel;
	public UILabel nameLabel;
	public UILabel limitLabel;
	public UILabel attrLabel0;
	public UILabel attrLabel1;
	
	// table
	public UITable descriptionTable;
	public UITable starTable;
	
	public UIScrollBar descriptionScrollBar;
	
	private int performTimes;
	public float fadeoutDuration = 0.5f;

	public bool isOpen(){
		return NGUITools.GetActive(gameObject);
	}
	
	/// <summary>
	/// Content is filled before the fade-in coroutine starts.
	/// </summary>
	public void showDetail(Chessman chessman){	
		NGUITools.SetActiveSelf(gameObject,true);
		resetWithChessman(chessman);
		StartCoroutine(_showDetail());
	}
	
	/// <summary>
	/// The data is first turned into a Chessman by ChessmanFactory.resetInfoChessman, then the same
	/// filling and fade-in path runs.
	/// </summary>
	public void showDetail(ChessmanData oriData){	
		NGUITools.SetActiveSelf(gameObject,true);
		resetWithData(oriData);
		StartCoroutine(_showDetail());
	}
	
	private IEnumerator _showDetail(){
		TweenAlpha.Begin(gameObject,fadeoutDuration,1);
		TweenAlpha.Begin(descPanel.gameObject,fadeoutDuration,1);
		
		// The back button's collider stays disabled until the fade-in time has passed.
		yield return new WaitForSeconds(fadeoutDuration);	
		
		backButtonSprite.GetComponent<Collider>().enabled = true;
	}
	public void hideDetail(GameObject o){	
		// Disabling the collider first keeps the button from firing again during this fade-out.
		// Only the fade on the panel itself triggers didHidePanel, which is registered as a
		// one-shot delegate.
		backButtonSprite.GetComponent<Collider>().enabled = false;
		TweenAlpha ta=TweenAlpha.Begin(gameObject,fadeoutDuration,0);
		TweenAlpha.Begin(descPanel.gameObject,fadeoutDuration,0);
		EventDelegate.Add(ta.onFinished,didHidePanel,true);
	}

	void Start(){
		eventBinding();
	}
	
	private void eventBinding(){
		DCUIEventHandler handler = backButtonSprite.GetComponent<DCUIEventHandler>();
		// The DCUIEventHandler component must sit on the same object as backButtonSprite.
		handler.setHandler(new UEHDetailPanelBackButton(this));
	}
	
	private void didHidePanel(){
		NGUITools.SetActiveSelf(gameObject,false);
		performTimes++;
		// With MaxPerformTimes at 8, hides one to seven only deactivate the panel; the eighth also
		// unloads assets and resets the count to 0.
		if(performTimes >= MaxPerformTimes){
			performTimes = 0;
			Resources.UnloadUnusedAssets();
		}
	}	
	private void resetWithData(ChessmanData data){
		Chessman infoChessman = ChessmanFactory.instance.resetInfoChessman(data);
		resetWithChessman(infoChessman);
	}
	private void resetWithChessman(Chessman infoChessman){

		DCLocalization l10n = DCLocalization.instance;
		
		// The localized id text carries a {num} placeholder, which is replaced by the display id.
		orderLabel.text = l10n.Get("chesspiece_display_id").Replace("{num}",infoChessman.displayId);
		nameLabel.text = l10n.Get(infoChessman.nameKey);
		
		DetailRenderer.setupStars(infoChessman.rarity,starTable);
		DetailRenderer.loadAvatar(infoChessman,avatar);
		artist.spriteName = string.Format("artist {0}",infoChessman.artist);
		artist.MakePixelPerfect();
		
		DetailRenderer.createDescription(infoChessman,descriptionTable,descriptionScrollBar);
		DetailRenderer.setLabelAndIcon(infoChessman,limitLabel,typeIcon,combatIcon,attrIcon0,attrIcon1,attrLabel0,attrLabel1);
	}

}









/// <summary>
/// Controlling the rendering of the detail information
/// </summary>
public class DetailRenderer{
	
	/// <summary>
	/// Fixed width given to every description label; only the label heights vary with the text.
	/// </summary>
	private static int descriptionWidth = 570;
	
	/// <summary>
	/// Setup stars to display the rarity of a chessman.
	/// </summary>
	public static void setupStars(int rarity, UITable starTable){
		//show the star or add anther one
		UISprite[] stars = starTable.GetComponentsInChildren<UISprite>();
		// Existing star sprites are reused. With at least rarity of them, the first rarity are
		// enabled and the rest disabled, so 5 stars with rarity 3 shows stars 0 to 2. With fewer,
		// rarity minus the existing count are created and every existing star enabled, so 2 stars
		// with rarity 5 adds 3. No star is destroyed here.
		if(stars == null){
			//full add
			UIAtlas atlas = ResourceLoader.instance.getAtlas("Atlas/Detail/detail atlas");
			for(int i = 0;i < rarity;i++){
				createStar(atlas,starTable);
			}
		}else if(rarity <= stars.Length){
			//show part
			rarity = Mathf.Clamp(rarity,0,rarity);
			int hiddenIndex = stars.Length - rarity;
			for(int i = 0;i < rarity;i++){
				stars[i].enabled = true;
			}
			for(int i = rarity;i < rarity + hiddenIndex;i++){
				stars[i].enabled = false;
			}
		}else{
			//add others
			int left = rarity - stars.Length;
			UIAtlas atlas = ResourceLoader.instance.getAtlas("Atlas/Detail/detail atlas");
			for(int i = 0;i < left;i++){
				createStar(atlas,starTable);
			}
			for(int i = 0;i < stars.Length;i++){
				stars[i].enabled = true;
			}
		}
		// Lays out the table again after stars were enabled, disabled or added.
		starTable.Reposition();
	}
	
	private static void createStar(UIAtlas atlas, UITable starTable){
		// Each new star is parented under the table at unit scale, drawn at depth 1 and sized to
		// its sprite.
		GameObject star = new GameObject("star icon");
		star.transform.parent = starTable.transform;
		star.transform.localScale = Vector3.one;
		
		UISprite spr = star.AddComponent<UISprite>();
		spr.atlas = atlas;
		spr.spriteName = "rarity star";
		spr.depth = 1;
		spr.MakePixelPerfect();
	}
	
	public static void loadAvatar(Chessman infoChessman, UITexture avatar){
		
		//attempt to load avatar
		if(string.IsNullOrEmpty(infoChessman.avatarName)){
			// With no avatar name the texture widget is hidden, and whatever texture it had stays
			// assigned.
			avatar.enabled = false;
			return;
		}
		avatar.enabled = true;
		
		Texture tex = ResourceLoader.instance.getAvatarTexture(infoChessman.avatarName);
		avatar.mainTexture = tex;
		avatar.MakePixelPerfect();
	}
	
	/// <summary>
	/// Creates the description.
	/// </summary>
	public static void createDescription(Chessman infoChessman, UITable descriptionTable, UIScrollBar descriptionScrollBar){
		//remove children
		descriptionTable.transform.removeAllChildren();
		//reset the ScrollBar
		descriptionScrollBar.value = 0;
		
		//sort addons
		List<IAddon> addons = infoChessman.getAllAddons();
		// Old rows were removed and the scroll bar returned to the top above. Rows are then built
		// in this order: for each addon an optional skill icon and a title/description label, a
		// placeholder if nothing was produced, a tag line, and the plain description last.
		addons = sortAddonsForDetail(addons);
		
		DCLocalization l10n = DCLocalization.instance;
		bool hasAddon = false;
		
		int loopCount;
		// index names each new GameObject. It advances on every icon and label attempt even when
		// nothing is created, so an action with no icon and an empty label still uses two numbers.
		int index = 0;
		for(loopCount = 0;loopCount < addons.Count;loopCount++){
			//first special: skill icon (SkillIcon)
			IChessmanAction action = addons[loopCount] as IChessmanAction;
			if(action != null){
				if(createActionIcon(index,action,descriptionTable.transform))
					hasAddon = true;
				index++;
			}
			
			//second special: title + description (Label)
			if(createDescriptionLabel(index,addons[loopCount].getBattleTitle(),addons[loopCount].getBattleDescription(),true,descriptionTable.transform))
				hasAddon = true;
			
			index++;
			
		}
		//no addons
		if(!hasAddon){
			// When no addon produced an icon or a label, a single localized placeholder row stands
			// in for them.
			createDescriptionLabel(index,l10n.Get("battleinfo_nothing"),null,true,descriptionTable.transform);
			index++;
		}
		
		//tags
		string tagStr = getTagText(infoChessman,l10n);
		// getTagText returns null when there are no tags, and an empty tag array joins to an empty
		// string; both cases skip the tag row.
		if(!string.IsNullOrEmpty(tagStr)){
			createDescriptionLabel(index,tagStr,null,true,descriptionTable.transform);
			index++;
		}
		
		//normal description (Label)
		if(!string.IsNullOrEmpty(infoChessman.description)){
			// The plain description goes last and gets no trailing newline.
			createDescriptionLabel(index,l10n.Get(infoChessman.description),null,false,descriptionTable.transform);
		}
		
		//refresh
		descriptionTable.repositionNow = true;
	}
	
	/// <summary>
	/// Reorders the given list in place and returns it. Negative priorities move to the front and
	/// positive ones to the back, each group ascending, while zero-priority addons keep their order
	/// between them. Priorities 0, 2, -1, 0, -3, 1 become -3, -1, 0, 0, 1, 2. A null list is
	/// returned as is.
	/// </summary>
	private static List<IAddon> sortAddonsForDetail(List<IAddon> addons){
		if(addons == null){
			return addons;
		}
		List<IAddon> leftList = new List<IAddon>();
		List<IAddon> rightList = new List<IAddon>();
		// Walking backwards lets RemoveAt run without shifting entries that are still to be
		// visited.
		for(int i = addons.Count - 1;i >= 0;i--){
			int p = addons[i].getAddonPriority();
			if(p < 0){
				leftList.Add(addons[i]);
				addons.RemoveAt(i);
			}else if(p > 0){
				rightList.Add(addons[i]);
				addons.RemoveAt(i);
			}
		}
		
		// List.Sort is not stable, so addons with the same nonzero priority may change order.
		if(leftList.Count > 0){
			//sort from lower priority to higher priority
			leftList.Sort((x,y) => x.getAddonPriority().CompareTo(y.getAddonPriority()));
			addons.InsertRange(0,leftList);
		}
		if(rightList.Count > 0){
			//sort from lower priority to higher priority
			rightList.Sort((x,y) => x.getAddonPriority().CompareTo(y.getAddonPriority()));
			addons.AddRange(rightList);
		}
		
		return addons;
	}
	
	/// <summary>
	/// Returns false and builds nothing when the action has no icon sprite name. Otherwise it
	/// builds a left-pivoted background sprite named after index, with the icon at depth 1 and a
	/// border as children.
	/// </summary>
	private static bool createActionIcon(int index, IChessmanAction action, Transform parent){
		
		string spriteName = action.iconSpriteName();
		
		if(string.IsNullOrEmpty(spriteName))
			return false;
		
		ResourceLoader loader = ResourceLoader.instance;
		
		GameObject container = new GameObject(index.ToString());
		container.transform.parent = parent;
		container.transform.localScale = Vector3.one;
		
		UISprite containerSprite = container.AddComponent<UISprite>();
		containerSprite.atlas = loader.getAtlas("Atlas/Common/common atlas");
		containerSprite.spriteName = "skill background";
		containerSprite.MakePixelPerfect();
		containerSprite.pivot = UIWidget.Pivot.Left;
		
		GameObject iconGo = new GameObject("skill icon");
		iconGo.transform.parent = container.transform;
		iconGo.transform.localScale = Vector3.one;
		
		UISprite icon = iconGo.AddComponent<UISprite>();
		icon.atlas = loader.getAtlas("Atlas/ComponentIcon/component atlas");
		icon.spriteName = spriteName;
		icon.depth = 1;
		icon.MakePixelPerfect();
		
		GameObject borderGo = new GameObject("border");
		borderGo.transform.parent = container.transform;
		borderGo.transform.localScale = Vector3.one;
		
		UISprite border = borderGo.AddComponent<UISprite>();
		border.atlas = containerSprite.atlas;
		
		// Proactive and Passive skills each get their own border; any other skill type gets the
		// disabled border.
		switch(action.skillType()){
		case SkillIcon.SkillType.Proactive:
			border.spriteName = "skill border";
			break;
		case SkillIcon.SkillType.Passive:
			border.spriteName = "skill passive border";
			break;
		default:
			border.spriteName = "skill disabled border";
			break;
		}
		border.MakePixelPerfect();
		
		// The whole icon is scaled to 0.8 only after each part is sized pixel perfect, so the
		// children shrink with it.
		container.transform.localScale = new Vector3(0.8f,0.8f);
		return true;
	}
	
	/// <summary>
	/// The text is the title alone, the description alone, or both on two lines; if both are empty,
	/// no object is made and false is returned. With hasNextLine, title "A" and description "B"
	/// become "A\nB\n", ending the row with a blank line.
	/// </summary>
	private static bool createDescriptionLabel(int index, string title, string description, bool hasNextLine, Transform parent){
		string text = title;
		if(string.IsNullOrEmpty(text)){
			text = description;
		}else if(!string.IsNullOrEmpty(description)){
			text = string.Format("{0}\n{1}",text,description);
		}
		
		if(string.IsNullOrEmpty(text))
			return false;
		
		if(hasNextLine)
			text += "\n";
		
		GameObject go = new GameObject(index.ToString());
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;
		
		UILabel label = go.AddComponent<UILabel>();
		label.bitmapFont = ResourceLoader.instance.getFont("L10n/Common/l10n font unicode 24");
		// With encoding support off, colour and markup codes in localized text are shown
		// literally. ResizeHeight keeps the width at descriptionWidth and grows the height to fit
		// the text.
		label.supportEncoding = false;
		label.overflowMethod = UILabel.Overflow.ResizeHeight;
		label.pivot = UIWidget.Pivot.Left;
		label.width = descriptionWidth;
		label.text = text;
		label.fontSize = label.defaultFontSize;
		label.spacingY = 5;
		
		return true;
	}
	
	private static string getTagText(Chessman infoChessman,DCLocalization l10n){
		string[] tagIds = infoChessman.tags;
		if(tagIds == null){
			return null;
		}
		string[] tags = new string[tagIds.Length];
		string format = l10n.Get("tag_format");
		string sep = l10n.Get("tag_separator");
		// The localized separator loses its first and last characters, so a stored "[, ]" yields
		// ", ".
		sep = sep.Substring(1,sep.Length - 2);
		for(int i = 0;i < tagIds.Length;i++){
			// tag_format is used as a composite format string, with the localized tag name as
			// argument {0}.
			tags[i] = string.Format(format,l10n.Get(tagIds[i]));
		}
		return string.Join(sep,tags);
	}
	
	public static void setLabelAndIcon(Chessman infoChessman, UILabel limitLabel, UISprite typeIcon, UISprite combatIcon, UISprite attrIcon0, UISprite attrIcon1,UILabel attrLabel0, UILabel attrLabel1
	                            ){
		// Labels and icons are chosen by type; a type other than Leader, Unit or Item leaves every
		// widget as it was.
		DCLocalization l10n = DCLocalization.instance;
		
		if(infoChessman.type == Chessman.ChessmanType.Leader){
			limitLabel.enabled = true;
			limitLabel.text = l10n.Get("label_leader_rank_limit").Replace("{num}",infoChessman.rankLimit.ToString());
			
			typeIcon.spriteName = string.Format("detail type icon {0}",Chessman.ChessmanType.Leader);
			
			combatIcon.enabled = false;
			attrIcon0.enabled = false;
			attrLabel0.enabled=false;
			
			attrIcon1.enabled = true;
			attrLabel1.enabled=true;
			attrIcon1.spriteName = "detail sp icon";
			// A leader in battle shows its current SP; outside battle it shows its maximum SP.
			if(infoChessman.inBattle){
				attrLabel1.text = numberToEmoticon(infoChessman.sp);
			}else{
				attrLabel1.text = numberToEmoticon(infoChessman.maxSP);
			}
		}else if(infoChessman.type == Chessman.ChessmanType.Unit){
			limitLabel.enabled = true;
			limitLabel.text = l10n.Get("label_member_number_limit").Replace("{num}",infoChessman.limit.ToString());
			
			typeIcon.spriteName = string.Format("detail type icon {0}",Chessman.ChessmanType.Unit);
			
			combatIcon.enabled = true;
			combatIcon.spriteName = string.Format("detail combat {0}",infoChessman.combatType);
			attrIcon0.enabled = true;
			attrLabel0.enabled=true;
			
			attrIcon1.enabled = true;
			attrLabel1.enabled=true;
			attrIcon0.spriteName = "detail power icon";
			attrLabel0.text = numberToEmoticon(infoChessman.power);
			
			attrIcon1.spriteName = "detail hp icon";
			attrLabel1.text = numberToEmoticon(infoChessman.hp);
		}else if(infoChessman.type == Chessman.ChessmanType.Item){
			limitLabel.enabled = true;
			// An item shows the bare limit number, with no localized template around it.
			limitLabel.text = infoChessman.limit.ToString();
			
			typeIcon.spriteName = string.Format("detail type icon {0}",Chessman.ChessmanType.Item);
			
			combatIcon.enabled = false;
			attrIcon0.enabled = false;
			attrLabel0.enabled=false;
			
			attrIcon1.enabled = false;
			attrLabel1.enabled=false;
		}
	}
	
	private static string numberToEmoticon(float number){
		// Puts ":)" before every character of the number's text. Each insert adds two characters,
		// so the next original character sits three places further on: 12 becomes ":)1:)2" and 3.5
		// becomes ":)3:).:)5".
		string numberString = number.ToString();
		int length = numberString.Length;
		for(int i = 0,j=0;i<length;i++,j+=3){
			numberString=numberString.Insert(j,":)");
		}
		return numberString;
	}
}

/// <summary>
/// Detail panel back button event handler. name with UEH short for UIEventHandler
/// </summary>
public class UEHDetailPanelBackButton: IUIEventHandler{
	
	/// <summary>
	/// The panel to hide on release; the parameterless constructor leaves it null, and willRemove
	/// clears it.
	/// </summary>
	private DetailPanel _detailPanel;
	
	public UEHDetailPanelBackButton(){
		
	}
	
	public UEHDetailPanelBackButton(DetailPanel detailPanel){
		_detailPanel = detailPanel;
	}
	
	public void onClick (GameObject o) {
		
	}
	
	public void onPress (GameObject o, bool isDown) {
		// Hides on release, not on press down; the other events do nothing.
		if(!isDown){
			
			_detailPanel.hideDetail(o);
		}
	}
	
	public void onLongPress (GameObject o) {
		
	}
	
	public void onSelect (GameObject o, bool selected) {
		
	}
	
	public void onDrag (GameObject o, Vector2 delta) {
		
	}
	
	public void onDrop (GameObject o, GameObject drop) {
		
	}
	
	public void willRemove(GameObject o){
		// Drops the panel reference when the handler is removed.
		_detailPanel = null;
	}
}

/// <summary>
/// Plain holder of a dialog button's colour, click callback and label text, with no behaviour of
/// its own.
/// </summary>
public class ButtonInfo{
	public Dialog.ButtonColor buttonColor;
	public EventDelegate.Callback callback;
	public string buttonText;
}
