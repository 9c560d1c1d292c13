// The side-panel views name 011's AbstractSidePanelViewPresenter SidePanelViewPresenter.
global using SidePanelViewPresenter = MinoLix.UIMgr.AbstractSidePanelViewPresenter;
