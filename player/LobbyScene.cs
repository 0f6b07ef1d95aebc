// The scene table's lobby: the lobby manager, its top and bottom frames, the detail panel and the
// dialogs, and its 22 pages, each inactive until entered. A page's list is a DCWrapContent under a
// clipped scroll view, holding the rows it reuses; the buttons that the scene wires call their
// page's method.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class SceneTable
{
	// Rows each list holds; the scroll view's clip region shows all of them.
	const int WrapRows = 8;
	/// <summary>
	/// Row spacing in local units, used for the clip height and each row's offset; with 8 rows the
	/// clip is 800 tall.
	/// </summary>
	const int ItemSize = 100;

	/// <summary>
	/// Builds the lobby's UI root, manager, frames, panels and pages, then wires buttons; wiring
	/// comes last because Wire looks pages up in the finished list, and the list's order is the
	/// order the manager's pages field gets.
	/// </summary>
	static SceneBuilder Lobby(SceneBuilder b) {
		GameObject ui = UI(b);
		LobbyManager lm = b.Root("LobbyManager", typeof(LobbyManager)).GetComponent<LobbyManager>();

		LobbyTopFrame top = b.Child(ui, "top frame", typeof(LobbyTopFrame)).GetComponent<LobbyTopFrame>();
		GameObject titleBar = b.Child(top.gameObject, "titleBar", typeof(LobbyTitleBar));
		b.Set(titleBar.GetComponent<LobbyTitleBar>(), "button", Button(b, titleBar, "button", null));

		LobbyBottomFrame bottom = b.Child(ui, "bottom frame", typeof(LobbyBottomFrame)).GetComponent<LobbyBottomFrame>();
		// Tab i takes its name from LobbyBottomFrame.TabNames value i and its target from
		// toPages[i], so the enum's first six values must line up with these page names in this
		// order.
		string[] toPages = { "missions", "team", "mid chesspiece", "mid social", "mid gem", "system" };
		LobbyBottomTab[] tabs = new LobbyBottomTab[toPages.Length];
		for (int i = 0; i < tabs.Length; i++) {
			string tabName = ((LobbyBottomFrame.TabNames)i).ToString();
			tabs[i] = b.Child(bottom.gameObject, "tab " + tabName, typeof(LobbyBottomTab), typeof(BoxCollider)).GetComponent<LobbyBottomTab>();
			b.Set(tabs[i], "tabName", tabName);
			b.Set(tabs[i], "toPage", toPages[i]);
		}
		b.Set(bottom, "tabs", tabs);

		// Both panels start inactive through Hidden, so they stay out of show's listing until the
		// game activates them.
		b.Set(lm, "blockingPanel", Hidden(b, ui, "blockingPanel", typeof(UIPanel), typeof(BoxCollider)).GetComponent<UIPanel>());
		b.Set(lm, "whiteMask", Hidden(b, ui, "whiteMask", typeof(UISprite)).GetComponent<UISprite>());
		Details(b, ui);
		DialogController(ui);

		// Parent of all 22 page objects; each page is created inactive under it.
		GameObject pages = b.Child(ui, "pages");
		List<LobbyPage> list = new List<LobbyPage>();
		list.Add(Page(b, pages, typeof(PageMissions), typeof(LobbyMissionButton)));
		list.Add(Page(b, pages, typeof(PageSubMissions), typeof(LobbyMissionButton)));
		list.Add(Page(b, pages, typeof(PageCompanion), typeof(CompanionButton)));
		list.Add(TeamPage(b, pages, typeof(PageTeamConfirm)));
		list.Add(TeamPage(b, pages, typeof(PageTeam)));
		list.Add(TeamEditPage(b, pages));
		list.Add(Page(b, pages, typeof(PageBox), typeof(ChesspieceRow)));
		list.Add(Page(b, pages, typeof(PageSell), typeof(ChesspieceRow)));
		list.Add(SmeltPage(b, pages));
		list.Add(Page(b, pages, typeof(PageSpecialSmelt), typeof(ChesspieceRow)));
		list.Add(PokePage(b, pages));
		list.Add(Page(b, pages, typeof(PageMidChesspiece), typeof(LobbyMenuButton)));
		list.Add(Page(b, pages, typeof(PageMidSocial), typeof(LobbyMenuButton)));
		list.Add(Page(b, pages, typeof(PageFriends), typeof(FriendButton)));
		list.Add(Page(b, pages, typeof(PageMessages), typeof(MessageButton)));
		list.Add(Page(b, pages, typeof(PageMidGem), typeof(LobbyMenuButton)));
		list.Add(Page(b, pages, typeof(PageGemStore), typeof(LobbyMenuButton)));
		list.Add(Page(b, pages, typeof(PagesSystem), typeof(LobbyMenuButton)));
		// A null row type gives a page with no scroll view, wrap content or rows.
		list.Add(Page(b, pages, typeof(PageNews), null));
		list.Add(Page(b, pages, typeof(PageTutorial), typeof(MidTutorialButton)));
		list.Add(VerifyPage(b, pages));
		list.Add(Page(b, pages, typeof(PageAskFriend), null));
		b.Set(lm, "pages", list);

		// Each page name must match some page's getPageName, and each method name must be a public
		// parameterless method on that page's type.
		Wire(b, list, "missions", "nextMissionButton", "changeToNextMissionType");
		Wire(b, list, "companion", "sort button", "onClickSort");
		Wire(b, list, "team edit", "clearButton", "onClickClear", "saveButton", "onClickSave", "switchButton", "onClickSwitch", "sort button", "onClickSort");
		Wire(b, list, "box", "sort button", "onClickSort");
		Wire(b, list, "sell", "sellButton", "onClickSell", "clear button", "onClickClear", "sort button", "onClickSort");
		Wire(b, list, "smelt", "smeltButton", "onClickSmelt", "clear button", "onClickClear", "sort button", "onClickSort");
		Wire(b, list, "special smelt", "sort button", "onClickSort");
		Wire(b, list, "poke", "bonusButton", "onClickBonusButton", "nextTimeButton", "onClickNextTimeButton");
		Wire(b, list, "friends", "sort button", "onClickSort");
		Wire(b, list, "system", "hidden button", "onClickHiddenButton");
		Wire(b, list, "verify battle result", "background", "onClickBackground");
		return b;
	}

	/// <summary>A page object, inactive until entered, with its list when it has one.</summary>
	static LobbyPage Page(SceneBuilder b, GameObject pages, Type page, Type row) {
		// Names the object after the page type and adds that type as a component; the cast
		// requires the type to derive from LobbyPage.
		GameObject go = Hidden(b, pages, page.Name, page);
		LobbyPage p = (LobbyPage)go.GetComponent(page);
		if (row != null) b.Set(p, "wrapContent", Wrap(b, go, row));
		return p;
	}

	/// <summary>
	/// A scroll view (a panel clipped to the rows) holding the DCWrapContent and its rows, whose top
	/// row sits at the top of the clip, and the drag area the list sizes.
	/// </summary>
	static DCWrapContent Wrap(SceneBuilder b, GameObject page, Type row) {
		GameObject view = b.Child(page, "scroll view", typeof(UIPanel), typeof(UIScrollView));
		// The clip region is centred on the view's origin: 600 wide and WrapRows × ItemSize = 800
		// tall, so it runs from -400 to 400 vertically.
		view.GetComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 600, WrapRows * ItemSize);
		DCWrapContent wrap = b.Child(view, "wrap content", typeof(DCWrapContent)).GetComponent<DCWrapContent>();
		// Puts the wrap at y = (8 − 1) × 100 × 0.5 = 350, and row i sits at −i × 100 below it, so
		// row centres run from 350 down to −350 and their 100-tall extents fill the clip from 400
		// to −400.
		wrap.transform.localPosition = new Vector3(0, (WrapRows - 1) * ItemSize * 0.5f, 0);
		b.Set(wrap, "itemSize", ItemSize);
		GameObject drag = b.Child(view, "drag area", typeof(UIWidget), typeof(UIDragScrollView));
		b.Set(drag.GetComponent<UIDragScrollView>(), "scrollView", view.GetComponent<UIScrollView>());
		b.Set(wrap, "dragScrollView", drag.GetComponent<UIDragScrollView>());
		for (int i = 0; i < WrapRows; i++) {
			GameObject r = b.Child(wrap.gameObject, "row " + i, row, typeof(BoxCollider));
			r.transform.localPosition = new Vector3(0, -i * ItemSize, 0);
			// Rows of chesspieces get five display pieces each; any row type assignable to
			// LobbyAvatarButton, subclasses included, gets a single displayChessman instead.
			if (row == typeof(ChesspieceRow)) {
				List<DisplayChessman> pieces = new List<DisplayChessman>();
				for (int k = 0; k < 5; k++) pieces.Add(Piece(r, "piece " + k));
				b.Set(r.GetComponent<ChesspieceRow>(), "chesspieces", pieces);
			} else if (typeof(LobbyAvatarButton).IsAssignableFrom(row)) {
				b.Set(r.GetComponent(row), "displayChessman", Piece(r, "displayChessman"));
			}
		}
		return wrap;
	}

	/// <summary>An instance of the Display Chessman prefab under parent.</summary>
	static DisplayChessman Piece(GameObject parent, string name) {
		// Instance loads the prefab from Resources, renames the copy and parents it while keeping
		// its local transform.
		return Instance("Display Chessman", parent, name).GetComponent<DisplayChessman>();
	}

	/// <summary>The team carousel: five slots (a tap centres on one), each a leader, a support leader and four members, and a dot each.</summary>
	static LobbyPage TeamPage(SceneBuilder b, GameObject pages, Type page) {
		// No row type is passed, so the carousel replaces the list; the cast means both page types
		// passed here must be PageTeam or derive from it.
		PageTeam p = (PageTeam)Page(b, pages, page, null);
		GameObject slots = b.Child(p.gameObject, "slotPanel", typeof(UIPanel), typeof(UIScrollView), typeof(UICenterOnChild));
		b.Set(p, "slotPanel", slots.GetComponent<UIPanel>());
		b.Set(p, "slotCenter", slots.GetComponent<UICenterOnChild>());
		GameObject navigation = b.Child(p.gameObject, "pageNavigation", typeof(UIGrid));
		b.Set(p, "pageNavigation", navigation.GetComponent<UIGrid>());
		// The slot and dot counts come from the page component's maxTeamNumber as it stands when
		// the scene is built.
		TeamSlot[] teamSlots = new TeamSlot[p.maxTeamNumber];
		UISprite[] dots = new UISprite[p.maxTeamNumber];
		for (int i = 0; i < teamSlots.Length; i++) {
			// Slot names count from 1 ("team 1") while teamIndex counts from 0.
			GameObject slot = b.Child(slots, "team " + (i + 1), typeof(TeamSlot), typeof(BoxCollider), typeof(UICenterOnClick));
			teamSlots[i] = slot.GetComponent<TeamSlot>();
			b.Set(teamSlots[i], "teamIndex", i);
			b.Set(teamSlots[i], "leader", Piece(slot, "leader"));
			b.Set(teamSlots[i], "supportLeader", Piece(slot, "supportLeader"));
			List<DisplayChessman> members = new List<DisplayChessman>();
			GameObject grid = b.Child(slot, "memberGrid", typeof(UIGrid));
			for (int k = 0; k < 4; k++) members.Add(Piece(grid, "member " + k));
			b.Set(teamSlots[i], "memberGrid", grid.GetComponent<UIGrid>());
			b.Set(teamSlots[i], "members", members);
			// One navigation dot per slot, laid out by the pageNavigation grid.
			dots[i] = b.Child(navigation, "dot " + (i + 1), typeof(UISprite)).GetComponent<UISprite>();
		}
		b.Set(p, "teamSlots", teamSlots);
		b.Set(p, "dots", dots);
		// The main button gets no click callback here; it only gets a label child.
		GameObject main = Button(b, p.gameObject, "mainButton", null);
		b.Child(main, "label", typeof(UILabel));
		return p;
	}

	/// <summary>The team editor: the leader, the member icons, and the box list.</summary>
	static LobbyPage TeamEditPage(SceneBuilder b, GameObject pages) {
		// Page builds the chesspiece list first, which is why wrapContent can be read a few steps
		// below.
		PageTeamEdit p = (PageTeamEdit)Page(b, pages, typeof(PageTeamEdit), typeof(ChesspieceRow));
		b.Set(p, "leaderChessman", Piece(p.gameObject, "leaderChessman"));
		EditMemberController members = b.Child(p.gameObject, "editMemberController", typeof(EditMemberController)).GetComponent<EditMemberController>();
		b.Set(members, "memberIconList", MemberIcons(b, members.gameObject, 20));
		// Passing true includes inactive children, needed because the page object is inactive at
		// this point; it collects all eight rows.
		b.Set(p, "rows", p.wrapContent.GetComponentsInChildren<ChesspieceRow>(true));
		// The box is the scroll view, the wrap content's parent, so the whole list can be shown or
		// hidden as one object.
		b.Set(p, "box", p.wrapContent.transform.parent.gameObject);
		return p;
	}

	/// <summary>
	/// Each icon is a display piece named "member i" with a TeamMemberInEdit added to it that holds
	/// its own piece and its index i.
	/// </summary>
	static List<TeamMemberInEdit> MemberIcons(SceneBuilder b, GameObject parent, int count) {
		List<TeamMemberInEdit> icons = new List<TeamMemberInEdit>();
		for (int i = 0; i < count; i++) {
			DisplayChessman piece = Piece(parent, "member " + i);
			TeamMemberInEdit icon = piece.gameObject.AddComponent<TeamMemberInEdit>();
			b.Set(icon, "chessman", piece);
			b.Set(icon, "index", i);
			icons.Add(icon);
		}
		return icons;
	}

	static LobbyPage SmeltPage(SceneBuilder b, GameObject pages) {
		PageSmelt p = (PageSmelt)Page(b, pages, typeof(PageSmelt), typeof(ChesspieceRow));
		// The smelt page's five icons sit under a plain "iconList" child, while the team editor
		// uses twenty.
		b.Set(p, "iconList", MemberIcons(b, b.Child(p.gameObject, "iconList"), 5));
		return p;
	}

	/// <summary>The poke boards: 25 holes and 25 bonus holes, and the chest prefabs the animation makes.</summary>
	static LobbyPage PokePage(SceneBuilder b, GameObject pages) {
		// The poke page has no list; its boards and chest prefabs are set directly.
		PagePoke p = (PagePoke)Page(b, pages, typeof(PagePoke), null);
		b.Set(p, "holds", Holes(b, b.Child(p.gameObject, "pokeBackground", typeof(UISprite)), "hole "));
		b.Set(p, "bonusHolds", Holes(b, b.Child(p.gameObject, "bonusPokeBackground", typeof(UISprite)), "bonus hole "));
		b.Set(p, "chestPrefab", Resources.Load("Prefab/chest"));
		b.Set(p, "chestLightPrefab", Resources.Load("Prefab/chest light"));
		return p;
	}

	static PokeHole[] Holes(SceneBuilder b, GameObject board, string name) {
		// A 5 × 5 board, so 25 holes.
		PokeHole[] holes = new PokeHole[25];
		for (int i = 0; i < holes.Length; i++) {
			// The hole's sprite is a child of its own (shown once poked), made by the scene rule.
			holes[i] = b.Child(board, name + i, typeof(PokeHole), typeof(BoxCollider)).GetComponent<PokeHole>();
			// Point is (column, row): for example, i = 13 gives (13 % 5, 13 / 5) = (3, 2).
			b.Set(holes[i], "point", new Vector2(i % 5, i / 5));
		}
		return holes;
	}

	static LobbyPage VerifyPage(SceneBuilder b, GameObject pages) {
		PageVerifyBattleResult p = (PageVerifyBattleResult)Page(b, pages, typeof(PageVerifyBattleResult), null);
		// Loads the same chest prefab path that the poke page uses.
		b.Set(p, "chestPrefab", Resources.Load("Prefab/chest"));
		return p;
	}

	/// <summary>Pairs of button and method: the button (the page's field of that name, or a new one) calls the page's method.</summary>
	static void Wire(SceneBuilder b, List<LobbyPage> pages, string pageName, params string[] pairs) {
		// Finds the first page whose getPageName equals pageName.
		LobbyPage page = pages.Find(p => p.getPageName() == pageName);
		for (int i = 0; i < pairs.Length; i += 2) {
			// Pairs are read two at a time: a button name, then a method name; the method must be
			// public, take no parameters and fit the Callback delegate, since CreateDelegate binds
			// it to this page instance.
			System.Reflection.MethodInfo method = page.GetType().GetMethod(pairs[i + 1], Type.EmptyTypes);
			EventDelegate.Callback call = (EventDelegate.Callback)Delegate.CreateDelegate(typeof(EventDelegate.Callback), page, method);
			GameObject button = Button(b, page.gameObject, pairs[i], call);
			// The button is always created under the page, but it is stored on the page only when
			// the page type declares a public field of that name.
			if (page.GetType().GetField(pairs[i]) != null) b.Set(page, pairs[i], button.GetComponent<UIButton>());
		}
	}
}
