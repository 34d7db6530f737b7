/*
 * Builds the quest board's panel layout in one of two modes: a paged biome view that shows one
 * biome's three quests at a time, and an overview that shows all eight biome sections in a
 * two-column grid. Both modes share static state: the current view mode, the selected biome index,
 * the panel, the current layout root and the QuestCards list. SetViewMode and ChangeBiomePage
 * update that state, then call RebuildQuestLayout, which restyles the panel, clears the cards,
 * destroys the old root and builds a new one, and after that call Refresh. Quests are grouped by
 * BoardSlot in blocks of three per biome index and passed through that biome's override method
 * before cards are placed. Locked biomes get locked or unavailable cards, and slots with no quest
 * get unavailable cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WelveNor.TownQuests {
  public static partial class TownQuestBoardUI {
    // CREATE VIEW BUTTONS

    private static void CreateViewModeButtons(Transform parent) {
      // The two tabs sit 78 units either side of the panel's top centre and 66 below its top edge.
      // At 145 wide, their inner edges are at -5.5 and 5.5, which leaves an 11-unit gap. Each tab
      // stores its Image and Text in static fields so that RefreshViewModeButtons can recolour
      // them later.
      CreateViewModeButton(
          parent,
          "BiomeViewButton",
          "BIOME VIEW",
          new Vector2(-78f, -66f),
          out _biomeViewButtonImage,
          out _biomeViewButtonText,
          delegate {
            SetViewMode(QuestBoardViewMode.BiomeView);
          });

      CreateViewModeButton(
          parent,
          "OverviewButton",
          "OVERVIEW",
          new Vector2(78f, -66f),
          out _overviewButtonImage,
          out _overviewButtonText,
          delegate {
            SetViewMode(QuestBoardViewMode.Overview);
          });

      // Colours are applied right away, so the tab for the current mode is highlighted before any
      // click happens.
      RefreshViewModeButtons();
    }

    private static void CreateViewModeButton(
        Transform parent,
        string objectName,
        string label,
        Vector2 anchoredPosition,
        out Image image,
        out Text text,
        UnityAction onClick) {
      GameObject button = new GameObject(objectName);
      button.transform.SetParent(parent, false);

      RectTransform rect = button.AddComponent<RectTransform>();
      // Anchor and pivot are both at the top centre, so anchoredPosition.y measures from the
      // panel's top edge to the button's top edge.
      rect.anchorMin = new Vector2(0.5f, 1f);
      rect.anchorMax = new Vector2(0.5f, 1f);
      rect.pivot = new Vector2(0.5f, 1f);
      rect.sizeDelta = new Vector2(145f, 30f);
      rect.anchoredPosition = anchoredPosition;

      image = button.AddComponent<Image>();

      // The sprite is optional; without it the Image draws a plain rectangle tinted only by its
      // colour.
      Sprite tabSprite = GetButtonTabSprite();

      if (tabSprite != null) {
        image.sprite = tabSprite;
        // Sliced keeps the tab sprite's borders unstretched when it is drawn at 145 by 30.
        image.type = Image.Type.Sliced;
      }

      Button uiButton = button.AddComponent<Button>();
      // Setting targetGraphic makes the Button's colour-tint transition act on this image.
      uiButton.targetGraphic = image;

      // The click sound plays before the mode-change action runs.
      uiButton.onClick.AddListener(delegate {
        PlayQuestBoardClickSfx();
        onClick();
      });

      text = CreateText(
          button.transform,
          label,
          Vector2.zero,
          Vector2.zero,
          12,
          TextAnchor.MiddleCenter,
          true,
          true,
          false);

      // Turning off raycasts on the label lets clicks pass through the text to the button image
      // underneath.
      text.raycastTarget = false;
    }

    private static void SetViewMode(
        QuestBoardViewMode mode) {
      // Clicking the tab that is already active returns early, so the layout is not rebuilt for no
      // change.
      if (_currentViewMode == mode)
        return;

      _currentViewMode = mode;

      // The layout is rebuilt first because it reads the new _currentViewMode. The tabs are
      // recoloured next, and Refresh runs last, once the new cards exist.
      RebuildQuestLayout();
      RefreshViewModeButtons();
      Refresh();
    }

    /// <summary>
    /// The active tab is drawn amber with light text, and the inactive tab dark brown with muted
    /// text. Each field is null-checked because it is only set once CreateViewModeButtons has run.
    /// </summary>
    private static void RefreshViewModeButtons() {
      Color activeColor = new Color(
          0.78f,
          0.47f,
          0.10f,
          0.98f);

      Color inactiveColor = new Color(
          0.13f,
          0.11f,
          0.08f,
          0.96f);

      Color activeTextColor = new Color(
          1f,
          0.94f,
          0.78f,
          1f);

      Color inactiveTextColor = new Color(
          0.72f,
          0.68f,
          0.58f,
          1f);

      // Any mode other than BiomeView counts as Overview here, so exactly one of the two tabs
      // shows as active.
      bool biomeViewActive =
          _currentViewMode ==
          QuestBoardViewMode.BiomeView;

      if (_biomeViewButtonImage != null) {
        _biomeViewButtonImage.color =
            biomeViewActive
            ? activeColor
            : inactiveColor;
      }

      if (_biomeViewButtonText != null) {
        _biomeViewButtonText.color =
            biomeViewActive
            ? activeTextColor
            : inactiveTextColor;
      }

      if (_overviewButtonImage != null) {
        _overviewButtonImage.color =
            biomeViewActive
            ? inactiveColor
            : activeColor;
      }

      if (_overviewButtonText != null) {
        _overviewButtonText.color =
            biomeViewActive
            ? inactiveTextColor
            : activeTextColor;
      }
    }

    // REBUILD LAYOUT

    internal static void RebuildQuestLayout() {
      // Nothing is built until the panel exists.
      if (_panel == null)
        return;

      // The panel is resized and restyled before the new layout is built inside it.
      ApplyQuestBoardPanelMode();

      // QuestCards is cleared because the cards it lists belong to the root that is about to be
      // destroyed.
      QuestCards.Clear();

      if (_layoutRoot != null) {
        // Unity delays Destroy until after the current update but completes it before rendering,
        // so the old root never draws alongside the new one.
        UnityEngine.Object.Destroy(_layoutRoot);
        _layoutRoot = null;
      }

      // Any mode that is not BiomeView gets the overview layout.
      if (_currentViewMode ==
          QuestBoardViewMode.BiomeView) {
        CreatePagedBiomeView(_panel.transform);
      } else {
        CreateOverviewLayout(_panel.transform);
      }
    }

    /// <summary>
    /// Biome view uses BiomePanelWidth by BiomePanelHeight and a sliced background sprite. Any
    /// other mode uses PanelWidth by PanelHeight with no sprite and a darker, slightly more
    /// transparent colour.
    /// </summary>
    private static void ApplyQuestBoardPanelMode() {
      if (_panel == null)
        return;

      RectTransform rt =
          _panel.GetComponent<RectTransform>();

      Image panelImage =
          _panel.GetComponent<Image>();

      if (rt == null || panelImage == null)
        return;

      if (_currentViewMode ==
          QuestBoardViewMode.BiomeView) {
        rt.sizeDelta = new Vector2(
            BiomePanelWidth,
            BiomePanelHeight);

        Sprite panelSprite =
            LoadBundleSprite("panel_bkg_128");

        // If the sprite fails to load, the image keeps whatever sprite it already had; only the
        // colour is changed.
        if (panelSprite != null) {
          panelImage.sprite =
              panelSprite;

          panelImage.type =
              Image.Type.Sliced;
        }

        panelImage.color =
            new Color(
                0.035f,
                0.031f,
                0.026f,
                0.97f);

        return;
      }

      rt.sizeDelta = new Vector2(
          PanelWidth,
          PanelHeight);

      // The sprite is cleared explicitly so that switching back from biome view removes the sliced
      // background.
      panelImage.sprite = null;
      panelImage.type = Image.Type.Simple;

      panelImage.color =
          new Color(
              0.025f,
              0.022f,
              0.018f,
              0.94f);
    }

    // PAGED BIOME VIEW

    private static void CreatePagedBiomeView(
        Transform parent) {
      GameObject root =
          new GameObject(
              "BiomeViewPageRoot");

      root.transform.SetParent(
          parent,
          false);

      // The root is stored so that the next RebuildQuestLayout can destroy it, along with every
      // card, header and navigation object built under it.
      _layoutRoot = root;

      RectTransform rootRT =
          root.AddComponent<RectTransform>();

      StretchToParent(rootRT);

      // After stretching, the page root is inset 28 units on the left and right, 56 from the
      // bottom and 104 from the top of the panel.
      rootRT.offsetMin = new Vector2(
          28f,
          56f);

      rootRT.offsetMax = new Vector2(
          -28f,
          -104f);

      // A stored index past the last page becomes the last page, and a negative one becomes 0, so
      // the array lookup below stays in range.
      _selectedBiomeIndex =
          Mathf.Clamp(
              _selectedBiomeIndex,
              0,
              BiomePageNames.Length - 1);

      string biomeName =
          BiomePageNames[
              _selectedBiomeIndex];

      // Thematic BiomeThemeBackground
      // Order matters:
      // Board BG
      // -> BiomeThemeBackground
      // -> DarkWash
      // -> QuestCards
      CreateBiomePageBackground(
          root.transform,
          _selectedBiomeIndex);

      // A locked biome gets an empty list, so no quests are fetched and no overrides run for it.
      bool biomeUnlocked =
          TownQuestBossProgression
              .IsBiomeUnlocked(
                  _selectedBiomeIndex);

      List<TownQuest> quests =
          biomeUnlocked
          ? GetQuestsForBiomePage(
              _selectedBiomeIndex)
          : new List<TownQuest>();

      if (biomeUnlocked) {
        // Indices 0 to 6 each pass their list to that biome's own override method before any card
        // is built; index 7 has no override.
        if (_selectedBiomeIndex == 0) {
          ApplyMeadowsQuestOverrides(
              quests);
        } else if (_selectedBiomeIndex == 1) {
          ApplyBlackForestQuestOverrides(
              quests);
        } else if (_selectedBiomeIndex == 2) {
          ApplySwampQuestOverrides(
              quests);
        } else if (_selectedBiomeIndex == 3) {
          ApplyMountainQuestOverrides(
              quests);
        } else if (_selectedBiomeIndex == 4) {
          ApplyPlainsQuestOverrides(
              quests);
        } else if (_selectedBiomeIndex == 5) {
          ApplyMistlandsQuestOverrides(
              quests);
        } else if (_selectedBiomeIndex == 6) {
          ApplyAshlandsQuestOverrides(
              quests);
        }
      }

      CreateSectionHeader(
          root.transform,
          biomeName,
          0f,
          -8f,
          true);

      float primaryRowY = -72f;

      // This returns the x centre of the first column; each following column is one card width
      // plus one gap further right.
      float primaryStartX =
          GetThreeColumnStartX(
              0f,
              LargeQuestCardWidth,
              LargeQuestCardGap);

      for (int i = 0;
          i < 3;
          i++) {
        float x =
            primaryStartX +
            i *
            (LargeQuestCardWidth +
             LargeQuestCardGap);

        // In a locked biome, all three cards are placeholders: index 7 shows unavailable cards and
        // every other index shows locked cards. The final argument is true only for the middle
        // card.
        if (!biomeUnlocked) {
          if (_selectedBiomeIndex == 7) {
            CreateUnavailableCard(
                root.transform,
                new Vector2(
                    x,
                    primaryRowY),
                new Vector2(
                    LargeQuestCardWidth,
                    LargeQuestCardHeight),
                i == 1);
          } else {
            CreateLockedBiomeCard(
                root.transform,
                new Vector2(
                    x,
                    primaryRowY),
                new Vector2(
                    LargeQuestCardWidth,
                    LargeQuestCardHeight),
                _selectedBiomeIndex,
                i == 1);
          }

          continue;
        }

        // Cards follow list order rather than slot number. For example, if only slots 4 and 5 of
        // biome 1 are active, slot 4 fills column 0, slot 5 fills column 1, and column 2 gets an
        // unavailable card.
        if (i < quests.Count) {
          CreateQuestCard(
              root.transform,
              quests[i],
              new Vector2(
                  x,
                  primaryRowY),
              new Vector2(
                  LargeQuestCardWidth,
                  LargeQuestCardHeight));
        } else {
          CreateUnavailableCard(
              root.transform,
              new Vector2(
                  x,
                  primaryRowY),
              new Vector2(
                  LargeQuestCardWidth,
                  LargeQuestCardHeight),
              i == 1);
        }
      }

      // Navigation is built last, so it is the last child of the page root and draws above the
      // cards.
      CreateBiomePageNavigation(
          root.transform,
          _selectedBiomeIndex,
          biomeName);
    }

    private static List<TownQuest>
        GetQuestsForBiomePage(
            int biomeIndex) {
      // Biome b owns slots 3b to 3b+2; for example, biome 2 reads slots 6 to 8. Active quests in
      // that range are returned in slot order. If two quests share a slot, both are kept, but the
      // page only shows the first three.
      int firstSlot =
          biomeIndex * 3;

      int lastSlot =
          firstSlot + 2;

      return TownQuestManager
          .GetActiveQuests()
          .Where(
              q =>
                  q.BoardSlot >= firstSlot &&
                  q.BoardSlot <= lastSlot)
          .OrderBy(
              q =>
                  q.BoardSlot)
          .ToList();
    }

    private static void CreateBiomePageNavigation(
        Transform parent,
        int biomeIndex,
        string biomeName) {
      GameObject navigation =
          new GameObject(
              "BiomePageNavigation");

      navigation.transform.SetParent(
          parent,
          false);

      RectTransform navigationRT =
          navigation.AddComponent<RectTransform>();

      // The container is anchored at the bottom centre of the page root and is 920 by 650. Its
      // children's positions are measured from its centre, 325 above the root's bottom edge.
      navigationRT.anchorMin =
          new Vector2(
              0.5f,
              0f);

      navigationRT.anchorMax =
          new Vector2(
              0.5f,
              0f);

      navigationRT.pivot =
          new Vector2(
              0.5f,
              0f);

      navigationRT.sizeDelta =
          new Vector2(
              920f,
              650f);

      navigationRT.anchoredPosition =
          Vector2.zero;

      // The previous arrow is disabled on the first page, and the next arrow on the last page.
      CreateBiomeNavigationButton(
          navigation.transform,
          "PreviousBiome",
          "<",
          new Vector2(
              -438f,
              155f),
          biomeIndex > 0,
          delegate {
            ChangeBiomePage(-1);
          });

      CreateBiomeNavigationButton(
          navigation.transform,
          "NextBiome",
          ">",
          new Vector2(
              438f,
              155f),
          biomeIndex <
          BiomePageNames.Length - 1,
          delegate {
            ChangeBiomePage(1);
          });

      GameObject indicators =
          new GameObject(
              "BiomePageIndicators");

      indicators.transform.SetParent(
          navigation.transform,
          false);

      RectTransform indicatorsRT =
          indicators.AddComponent<RectTransform>();

      indicatorsRT.anchorMin =
          new Vector2(
              0.5f,
              0f);

      indicatorsRT.anchorMax =
          new Vector2(
              0.5f,
              0f);

      indicatorsRT.pivot =
          new Vector2(
              0.5f,
              0f);

      indicatorsRT.sizeDelta =
          new Vector2(
              360f,
              30f);

      indicatorsRT.anchoredPosition =
          new Vector2(
              0f,
              10f);

      float indicatorSpacing =
          34f;

      // This centres the markers around x = 0. For eight page names, the start is -(7 * 34) / 2 =
      // -119, so markers sit at -119, -85, and so on up to 119.
      float indicatorStartX =
          -(
              (
                  BiomePageNames.Length -
                  1) *
              indicatorSpacing) /
          2f;

      for (int i = 0;
          i < BiomePageNames.Length;
          i++) {
        GameObject marker =
            new GameObject(
                string.Format(
                    "BiomeIndicator_{0}",
                    i));

        marker.transform.SetParent(
            indicators.transform,
            false);

        RectTransform markerRT =
            marker.AddComponent<RectTransform>();

        markerRT.anchorMin =
            new Vector2(
                0.5f,
                0.5f);

        markerRT.anchorMax =
            new Vector2(
                0.5f,
                0.5f);

        markerRT.pivot =
            new Vector2(
                0.5f,
                0.5f);

        // The current page's marker is 15 units square and the others 13, and each is rotated 45
        // degrees below to form a diamond.
        markerRT.sizeDelta =
            new Vector2(
                i == biomeIndex
                ? 15f
                : 13f,
                i == biomeIndex
                ? 15f
                : 13f);

        markerRT.anchoredPosition =
            new Vector2(
                indicatorStartX +
                i * indicatorSpacing,
                0f);

        markerRT.localRotation =
            Quaternion.Euler(
                0f,
                0f,
                45f);

        Image markerImage =
            marker.AddComponent<Image>();

        // The current page's marker is amber with a wider amber outline; the others are grey with
        // a thinner outline.
        markerImage.color =
            i == biomeIndex
            ? new Color(
                1f,
                0.68f,
                0.16f,
                1f)
            : new Color(
                0.16f,
                0.16f,
                0.16f,
                0.95f);

        // Markers show position only and never take clicks.
        markerImage.raycastTarget =
            false;

        Outline markerOutline =
            marker.AddComponent<Outline>();

        markerOutline.effectColor =
            i == biomeIndex
            ? new Color(
                1f,
                0.74f,
                0.24f,
                0.72f)
            : new Color(
                0.42f,
                0.42f,
                0.42f,
                0.75f);

        markerOutline.effectDistance =
            i == biomeIndex
            ? new Vector2(
                2f,
                -2f)
            : new Vector2(
                1f,
                -1f);
      }
    }

    private static void CreateBiomeNavigationButton(
        Transform parent,
        string objectName,
        string label,
        Vector2 anchoredPosition,
        bool interactable,
        UnityAction onClick) {
      GameObject button =
          new GameObject(
              objectName);

      button.transform.SetParent(
          parent,
          false);

      RectTransform rt =
          button.AddComponent<RectTransform>();

      rt.anchorMin =
          new Vector2(
              0.5f,
              0.5f);

      rt.anchorMax =
          new Vector2(
              0.5f,
              0.5f);

      rt.pivot =
          new Vector2(
              0.5f,
              0.5f);

      // The button is treated as an arrow only when its label is exactly "<" or ">". Arrows are 48
      // by 68 with 30-point text; any other label gets 220 by 40 with 13-point text.
      bool arrowButton =
          label == "<" ||
          label == ">";

      rt.sizeDelta =
          arrowButton
          ? new Vector2(
              48f,
              68f)
          : new Vector2(
              220f,
              40f);

      rt.anchoredPosition =
          anchoredPosition;

      Image image =
          button.AddComponent<Image>();

      Sprite tabSprite =
          GetButtonTabSprite();

      if (tabSprite != null) {
        image.sprite = tabSprite;
        image.type =
            Image.Type.Sliced;
      }

      image.color =
          new Color(
              0.22f,
              0.17f,
              0.09f,
              0.98f);

      Button uiButton =
          button.AddComponent<Button>();

      uiButton.targetGraphic = image;
      // A disabled button gets no listener at all, and its colour below overrides the normal tint
      // with a faded one.
      uiButton.interactable = interactable;

      if (interactable) {
        uiButton.onClick.AddListener(
            delegate {
              PlayQuestBoardClickSfx();
              onClick();
            });
      }

      if (!interactable) {
        image.color =
            new Color(
                0.10f,
                0.09f,
                0.075f,
                0.55f);
      }

      Text text =
          CreateText(
              button.transform,
              label,
              Vector2.zero,
              Vector2.zero,
              arrowButton ? 30 : 13,
              TextAnchor.MiddleCenter,
              true,
              true,
              false);

      // Disabled buttons also get dimmer, semi-transparent label text.
      text.color =
          interactable
          ? new Color(
              0.94f,
              0.88f,
              0.72f,
              1f)
          : new Color(
              0.45f,
              0.42f,
              0.36f,
              0.70f);

      text.raycastTarget = false;
    }

    private static void ChangeBiomePage(
        int direction) {
      int maxIndex =
          BiomePageNames.Length - 1;

      // Clamping turns a step past either end into no change. For example, at index 0 a direction
      // of -1 clamps to 0 and the method returns without rebuilding.
      int newIndex =
          Mathf.Clamp(
              _selectedBiomeIndex +
              direction,
              0,
              maxIndex);

      if (newIndex ==
          _selectedBiomeIndex)
        return;

      _selectedBiomeIndex =
          newIndex;

      // The rebuild reads the updated _selectedBiomeIndex, and Refresh then runs against the newly
      // built cards.
      RebuildQuestLayout();
      Refresh();
    }

    // PAGE-SPECIFIC BACKGROUND

    private static void CreateBiomePageBackground(
        Transform parent,
        int biomeIndex) {
      GameObject bg =
          new GameObject(
              "BiomeThemeBackground");

      bg.transform.SetParent(
          parent,
          false);

      // Keeping the background as the first child draws it behind the header, cards and navigation
      // added to the same root.
      bg.transform.SetAsFirstSibling();

      RectTransform rt =
          bg.AddComponent<RectTransform>();

      // The background is 930 by 590, anchored to the top centre of the page root and placed 56
      // units below its top edge.
      rt.anchorMin =
          new Vector2(
              0.5f,
              1f);

      rt.anchorMax =
          new Vector2(
              0.5f,
              1f);

      rt.pivot =
          new Vector2(
              0.5f,
              1f);

      rt.sizeDelta =
          new Vector2(
              930f,
              590f);

      rt.anchoredPosition =
          new Vector2(
              0f,
              -56f);

      Image image =
          bg.AddComponent<Image>();

      string themedAssetName;

      // Indices 0 to 7 each name a bundled background asset. Any other index gives null, so no
      // load is attempted and the theme colour is used instead.
      switch (biomeIndex) {
        case 0:
          themedAssetName =
              "MeadowsBackgroundSelririo";
          break;

        case 1:
          themedAssetName =
              "blackforestbackgroundygg";
          break;

        case 2:
          themedAssetName =
              "swampsbackgroundygg";
          break;

        case 3:
          themedAssetName =
              "snowmountainbackgrounygg";
          break;

        case 4:
          themedAssetName =
              "plainsbackgroundygg";
          break;

        case 5:
          themedAssetName =
              "mistlandbackgroundygg";
          break;

        case 6:
          themedAssetName =
              "ashlandsbackgroundygg";
          break;

        case 7:
          themedAssetName =
              "deepnorthbackgroundygg";
          break;

        default:
          themedAssetName = null;
          break;
      }

      Sprite bgSprite =
          !string.IsNullOrEmpty(
               themedAssetName)
              ? LoadBundleSprite(
                  themedAssetName)
              : null;

      // With themed art, the colour is white so the art shows untinted, and the art is stretched
      // to fill the rect regardless of its aspect ratio.
      if (bgSprite != null) {
        image.sprite = bgSprite;

        image.type =
            Image.Type.Simple;

        image.preserveAspect =
            false;

        image.color =
            Color.white;
      } else {
        // Without art, the rect shows a translucent flat colour for the biome.
        image.color =
            GetBiomeThemeColor(
                biomeIndex);
      }

      image.raycastTarget = false;

      // Only add a border when no
      // themed sprite was found.

      if (bgSprite == null) {
        Outline border =
            bg.AddComponent<Outline>();

        border.effectColor =
            GetBiomeThemeBorderColor(
                biomeIndex);

        border.effectDistance =
            new Vector2(
                2f,
                -2f);
      }

      // Subtle wash for legibility.
      // Must sit above thematic art,
      // below QuestCards.

      GameObject wash =
          new GameObject(
              "DarkWash");

      // Because the wash is a child of the background, it draws after the background and before
      // any later siblings of the background, such as the cards.
      wash.transform.SetParent(
          bg.transform,
          false);

      RectTransform washRT =
          wash.AddComponent<RectTransform>();

      StretchToParent(washRT);

      Image washImage =
          wash.AddComponent<Image>();

      // The wash is very light over themed art (alpha 0.08) and much heavier over a flat colour
      // (alpha 0.34).
      washImage.color =
          bgSprite != null
          ? new Color(
              0.015f,
              0.015f,
              0.012f,
              0.080f)
          : new Color(
              0.015f,
              0.015f,
              0.012f,
              0.34f);

      washImage.raycastTarget =
          false;
    }

    private static Color
        GetBiomeThemeColor(
            int biomeIndex) {
      // Any index from 7 upward, or below 0, falls through to the default colour.
      switch (biomeIndex) {
        case 0:
          // Meadows - greenery
          return new Color(
              0.10f,
              0.22f,
              0.08f,
              0.42f);

        case 1:
          // Black Forest
          return new Color(
              0.035f,
              0.105f,
              0.075f,
              0.50f);

        case 2:
          // Swamps
          return new Color(
              0.10f,
              0.13f,
              0.055f,
              0.52f);

        case 3:
          // Mountain
          return new Color(
              0.085f,
              0.14f,
              0.20f,
              0.50f);

        case 4:
          // Plains
          return new Color(
              0.22f,
              0.17f,
              0.055f,
              0.44f);

        case 5:
          // Mistlands
          return new Color(
              0.095f,
              0.065f,
              0.16f,
              0.52f);

        case 6:
          // Ashlands
          return new Color(
              0.22f,
              0.055f,
              0.025f,
              0.48f);

        default:
          // Deep North
          return new Color(
              0.045f,
              0.105f,
              0.16f,
              0.52f);
      }
    }

    private static Color
        GetBiomeThemeBorderColor(
            int biomeIndex) {
      // Every border colour uses alpha 0.72. Indices outside 0 to 6 use the default, and it is
      // only used when no themed sprite loaded.
      switch (biomeIndex) {
        case 0:
          return new Color(
              0.34f,
              0.48f,
              0.20f,
              0.72f);

        case 1:
          return new Color(
              0.14f,
              0.31f,
              0.20f,
              0.72f);

        case 2:
          return new Color(
              0.31f,
              0.33f,
              0.14f,
              0.72f);

        case 3:
          return new Color(
              0.28f,
              0.42f,
              0.56f,
              0.72f);

        case 4:
          return new Color(
              0.55f,
              0.42f,
              0.13f,
              0.72f);

        case 5:
          return new Color(
              0.36f,
              0.24f,
              0.52f,
              0.72f);

        case 6:
          return new Color(
              0.57f,
              0.20f,
              0.08f,
              0.72f);

        default:
          return new Color(
              0.22f,
              0.43f,
              0.60f,
              0.72f);
      }
    }

    // OVERVIEW LAYOUT

    private static void CreateOverviewLayout(
        Transform parent) {
      GameObject root =
          new GameObject(
              "OverviewLayout");

      root.transform.SetParent(
          parent,
          false);

      // The overview root is stored so that the next rebuild can destroy it along with all of its
      // sections.
      _layoutRoot = root;

      RectTransform rt =
          root.AddComponent<RectTransform>();

      StretchToParent(rt);

      // The overview root fills the panel except for 28 units at the bottom and 42 at the top.
      rt.offsetMin = new Vector2(
          0f,
          28f);

      rt.offsetMax = new Vector2(
          0f,
          -42f);

      CreateBiomeLayout(root.transform);
    }

    private static void CreateBiomeLayout(
        Transform parent) {
      // The list is cleared here too, so the section builders start from an empty list even when
      // this method is reached without going through RebuildQuestLayout.
      QuestCards.Clear();

      // Only the 21 lowest-slot active quests are considered, and each biome then picks its own
      // three-slot block from them. Quests in slots above 20 never appear in the overview.
      List<TownQuest> allQuests =
          TownQuestManager
              .GetActiveQuests()
              .OrderBy(
                  q =>
                      q.BoardSlot)
              .Take(21)
              .ToList();

      List<TownQuest> meadowsQuests =
          allQuests
              .Where(
                  q =>
                      q.BoardSlot >= 0 &&
                      q.BoardSlot <= 2)
              .OrderBy(
                  q =>
                      q.BoardSlot)
              .ToList();

      List<TownQuest> blackForestQuests =
          allQuests
              .Where(
                  q =>
                      q.BoardSlot >= 3 &&
                      q.BoardSlot <= 5)
              .OrderBy(
                  q =>
                      q.BoardSlot)
              .ToList();

      List<TownQuest> swampQuests =
          allQuests
              .Where(
                  q =>
                      q.BoardSlot >= 6 &&
                      q.BoardSlot <= 8)
              .OrderBy(
                  q =>
                      q.BoardSlot)
              .ToList();

      List<TownQuest> mountainQuests =
          allQuests
              .Where(
                  q =>
                      q.BoardSlot >= 9 &&
                      q.BoardSlot <= 11)
              .OrderBy(
                  q =>
                      q.BoardSlot)
              .ToList();

      List<TownQuest> plainsQuests =
          allQuests
              .Where(
                  q =>
                      q.BoardSlot >= 12 &&
                      q.BoardSlot <= 14)
              .OrderBy(
                  q =>
                      q.BoardSlot)
              .ToList();

      List<TownQuest> mistlandsQuests =
          allQuests
              .Where(
                  q =>
                      q.BoardSlot >= 15 &&
                      q.BoardSlot <= 17)
              .OrderBy(
                  q =>
                      q.BoardSlot)
              .ToList();

      List<TownQuest> ashlandsQuests =
          allQuests
              .Where(
                  q =>
                      q.BoardSlot >= 18 &&
                      q.BoardSlot <= 20)
              .OrderBy(
                  q =>
                      q.BoardSlot)
              .ToList();

      // Each of the seven biome lists goes through the same override method that the paged view
      // uses for that biome index.
      ApplyMeadowsQuestOverrides(
          meadowsQuests);

      ApplyBlackForestQuestOverrides(
          blackForestQuests);

      ApplySwampQuestOverrides(
          swampQuests);

      ApplyMountainQuestOverrides(
          mountainQuests);

      ApplyPlainsQuestOverrides(
          plainsQuests);

      ApplyMistlandsQuestOverrides(
          mistlandsQuests);

      ApplyAshlandsQuestOverrides(
          ashlandsQuests);

      // CREATE BIOME SECTIONS

      CreateBiomeSection(
          parent,
          "MEADOWS",
          LeftBiomeCenterX,
          FirstBiomeHeaderY,
          meadowsQuests,
          0);

      CreateBiomeSection(
          parent,
          "BLACK FOREST",
          RightBiomeCenterX,
          FirstBiomeHeaderY,
          blackForestQuests,
          1);

      // Sections form four rows of two, alternating left and right columns; each row's header sits
      // BiomeRowStep below the row above.
      float secondRowHeaderY =
          FirstBiomeHeaderY -
          BiomeRowStep;

      CreateBiomeSection(
          parent,
          "SWAMPS",
          LeftBiomeCenterX,
          secondRowHeaderY,
          swampQuests,
          2);

      CreateBiomeSection(
          parent,
          "MOUNTAIN",
          RightBiomeCenterX,
          secondRowHeaderY,
          mountainQuests,
          3);

      float thirdRowHeaderY =
          secondRowHeaderY -
          BiomeRowStep;

      CreateBiomeSection(
          parent,
          "PLAINS",
          LeftBiomeCenterX,
          thirdRowHeaderY,
          plainsQuests,
          4);

      CreateBiomeSection(
          parent,
          "MISTLANDS",
          RightBiomeCenterX,
          thirdRowHeaderY,
          mistlandsQuests,
          5);

      float fourthRowHeaderY =
          thirdRowHeaderY -
          BiomeRowStep;

      CreateBiomeSection(
          parent,
          "ASHLANDS",
          LeftBiomeCenterX,
          fourthRowHeaderY,
          ashlandsQuests,
          6);

      // Deep North gets no list, so if it is unlocked, CreateBiomeSection's null check fills all
      // three of its columns with unavailable cards.
      CreateBiomeSection(
          parent,
          "DEEP NORTH",
          RightBiomeCenterX,
          fourthRowHeaderY,
          null,
          7);
    }
    /// <summary>
    /// Builds one overview section: a header followed by a row of three small cards 30 units below
    /// it. It follows the same locked, quest and unavailable rules as the paged view, but places
    /// everything directly on the overview root.
    /// </summary>
    private static void CreateBiomeSection(
        Transform parent,
        string biomeName,
        float centerX,
        float headerY,
        List<TownQuest> quests,
        int biomeIndex) {
      CreateSectionHeader(
          parent,
          biomeName,
          centerX,
          headerY,
          false);

      bool biomeUnlocked =
          TownQuestBossProgression
              .IsBiomeUnlocked(
                  biomeIndex);

      float cardY =
          headerY - 30f;

      float startX =
          GetThreeColumnStartX(
              centerX,
              QuestCardWidth,
              QuestCardGap);

      for (int i = 0;
          i < 3;
          i++) {
        float cardX =
            startX +
            i * (QuestCardWidth + QuestCardGap);

        // In a locked section, all three cards are placeholders: index 7 gets unavailable cards
        // and every other index gets locked cards. The final argument is true only for the middle
        // card.
        if (!biomeUnlocked) {
          if (biomeIndex == 7) {
            CreateUnavailableCard(
                parent,
                new Vector2(
                    cardX,
                    cardY),
                new Vector2(
                    QuestCardWidth,
                    QuestCardHeight),
                i == 1);
          } else {
            CreateLockedBiomeCard(
                parent,
                new Vector2(
                    cardX,
                    cardY),
                new Vector2(
                    QuestCardWidth,
                    QuestCardHeight),
                biomeIndex,
                i == 1);
          }

          continue;
        }

        // The null check covers the Deep North section, whose list is always null.
        if (
            quests != null &&
            i < quests.Count) {
          CreateQuestCard(
              parent,
              quests[i],
              new Vector2(
                  cardX,
                  cardY),
              new Vector2(
                  QuestCardWidth,
                  QuestCardHeight));
        } else {
          CreateUnavailableCard(
              parent,
              new Vector2(
                  cardX,
                  cardY),
              new Vector2(
                  QuestCardWidth,
                  QuestCardHeight),
              i == 1);
        }
      }
    }

    /// <summary>
    /// Returns the centre x of the first of three equal columns, so that the middle column lands on
    /// centerX. For example, with width 100, gap 10 and centre 0, the total is 320 and the start is
    /// -160 + 50 = -110, giving columns at -110, 0 and 110.
    /// </summary>
    private static float
        GetThreeColumnStartX(
            float centerX,
            float width,
            float gap) {
      float totalWidth =
          width * 3f + gap * 2f;

      return centerX -
             totalWidth / 2f +
             width / 2f;
    }
  }
}
