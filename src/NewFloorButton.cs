/*
 * A clickable sprite that buys the next hotel floor with either money or diamonds, chosen by
 * m_buttonType. Each frame it tints itself grey while a construction is still timing, the roof is
 * moving, or the player cannot pay. A click checks the same conditions again, then asks
 * FloorManager to add the floor or shows one refusal message.
 */
using UnityEngine;

public class NewFloorButton : MonoBehaviour {

	public enum ButtonType{NORMAL, DIAMONDS};

    [SerializeField]
    private ButtonType m_buttonType;
    [SerializeField]
	private SpriteRenderer m_spriteRenderer;

	[SerializeField]
	private Color disabled;

	[SerializeField]
	private UI_SFX_Manager sfxManager;
	
	void Start () {
		//Ocultamos este boton si ya has comprado una planta en el hotel
		if (CloudVariables.UnlockedFloorsLevels[14] > 0){
			Destroy (gameObject);
		}
	}

	// Update is called once per frame
	void Update () {
		//Ocultamos este boton si ya has comprado una planta en el hotel
		if (CloudVariables.UnlockedFloorsLevels[14] > 0){
			// Checking here as well as in Start removes the button if the value changes during
			// play.
			Destroy (gameObject);
		}
		
		if (CloudVariables.CurrentConstructionTime > 0 || FloorManager.Instance.isRoofMoving() || !enoughCurrencyAvailable()){
			m_spriteRenderer.color = disabled;
		}else{
			m_spriteRenderer.color = Color.white;
		}
	}
	//Define la conducta onClick
	void OnMouseUpAsButton(){
		// Clicks do nothing while any popup is open.
		if (GUI_Handler.Instance.IS_SHOWING_POPUP == false){
		    bool isDiamonds = (m_buttonType==ButtonType.DIAMONDS);
            if (enoughCurrencyAvailable() && CloudVariables.CurrentConstructionTime < 1 && !FloorManager.Instance.isRoofMoving()){
                FloorManager.Instance.addNewFloor(isDiamonds);
                sfxManager.playFloorConstruction();
            }
            else{
                //No se puede comprar:
                if (!enoughCurrencyAvailable()){
					if (m_buttonType==ButtonType.NORMAL){
                        sfxManager.playNegativeSfx();
                        GUI_Handler.Instance.ShowNotEnoughCash();
                    }else{
                        sfxManager.playNegativeSfx();
                        GUI_Handler.Instance.ShowNotEnoughDiamonds();
                    }
                }
                //Tienes en construccion una planta todavia
                else if (CloudVariables.CurrentConstructionTime > 0 || FloorManager.Instance.isRoofMoving()){
                    sfxManager.playNegativeSfx();
                    GUI_Handler.Instance.ShowFloorInConstruction();
                }
            }
		}
	}
	/// <summary>
	/// Any type other than NORMAL or DIAMONDS yields false. Example: money 500 against
	/// nextFloorPrice 600 gives false.
	/// </summary>
	private bool enoughCurrencyAvailable(){
		bool result = false;
		if (m_buttonType==ButtonType.NORMAL){
			result = PlayerManager.Instance.getPlayerMoney () >= FloorManager.Instance.nextFloorPrice;
		}else if (m_buttonType==ButtonType.DIAMONDS){
			result = PlayerManager.Instance.getPlayerDiamonds () >= FloorManager.Instance.nextFloorPriceDiamonds;
		}
		return result;
	}
}
