/*
 * A menu-scene state that shows a full-screen controller help picture in the current language and
 * returns to the main menu on back. On entry it builds a header bar, starts the main music and
 * creates the picture. It draws one sprite into a temporary sprite engine, clones that engine as a
 * GameObject and then destroys the engine. Each frame it repositions the picture against the
 * camera and checks the back inputs. On exit it destroys the picture and header bar, sets the
 * controller input-reset flag and flushes touches.
 */
using UnityEngine;


public class MenuControllerHelpState : State
{
    MenuScene m_scene;
    MenuHeaderBar m_headerBar;
    /// <summary>
    /// Clone made in generateControllerHelp; this state owns it until exit destroys it.
    /// </summary>
    GameObject m_controllerImage;

    public MenuControllerHelpState()
    {
    }//constructor ends

    // ------------------------------
    public override void enter( IStatedObject _parent )
    {
        
        m_scene = Main.m_menuScene;

        m_headerBar = new MenuHeaderBar(null,true,
                                        m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine3, Main.m_fontEngineSmall);

        AudioStorage.playMusic( HSound.BIGBANG_MAIN_FULLMIX, 1f, "firstMusic", false );


        generateControllerHelp();
    }//enter ends
    


    private void generateControllerHelp()
    {
        // The material comes from getHelpMaterial, so the picture follows the language that is
        // active when the state is entered.
        FSpriteEngine newEngine = new FSpriteEngine( getHelpMaterial(), Main.m_mainCam, 0, 30, 1024, 1024,
                                                     allowScaling: true, usePixelPerfectCoordinateConversion: false, _shader: Shader.Find("Transparent"));
        int framesAmount = 1;
        // framesAmount / 2 is integer division, so with one frame the offset is 0 and the single
        // sprite sits at x 0; two frames would start at -1024.
        float moveByX = -1024 * (framesAmount / 2);
        for (int k = 0; k < framesAmount; k++)
        {
            int spriteId = newEngine.addSprite(new Vector3(moveByX, 0), new FFrame(0, 0, 1024, 1024));
            newEngine.setSpriteDimensions(spriteId, 1024f, 1024f);
            newEngine.setSpriteColor(spriteId, Color.white);

            moveByX += 1024;
        }

        // Only the cloned GameObject survives; the engine it came from is released two lines
        // below.
        m_controllerImage = newEngine.cloneAsGameObject();
        m_controllerImage.name = "ControllerImage";

        newEngine.destroy();
    }



    private Material getHelpMaterial()
    {
        Material material;

        switch ( Strings.currentLanguage )
        {
            // Any language without its own case, English included, falls back to the EN material.
            default:      material = Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_EN") as Material; break;
            case Language.Fr:      material = Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_FR") as Material; break;
            case Language.It:      material = Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_IT") as Material; break;
            case Language.Ge:      material = Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_GE") as Material; break;
            case Language.Sp:      material = Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_SP") as Material; break;
            case Language.Br:      material = Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_BR") as Material; break;
            case Language.CHI:     material = Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_CHI") as Material; break;
            case Language.JPN:     material = Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_JPN") as Material; break;
            case Language.KOR:     material = Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_KOR") as Material; break;
            case Language.RUS:     material = Resources.Load("Tutorial/ControllerHelp/ControllerHelpMaterial_RUS") as Material; break;
        }

        return material;
    }


    // ------------------------------
    public override void execute()
    {
        // Back can come from the header button, the device back key or the controller back key.
        if (m_headerBar.m_backButton.wasReleased || Main.BACK_KEY_PRESSED || ControllerMapping.isControllerBackKeyPressed)
        {
            // Clears the shared back flag so the main menu state does not see the same press.
            Main.BACK_KEY_PRESSED = false;
            m_scene.m_stateMachine.changeState( m_scene.state_mainMenu );
        }

        
        // Runs every frame, so the picture keeps a fixed offset of 900 along world z from the main
        // camera even if the camera moves.
        m_controllerImage.transform.position = Main.m_mainCamTransform.position + new Vector3(0,0,900f);
    }//execute ends
    
    
    // ------------------------------
    public override void exit()
    {
        GameObject.Destroy( m_controllerImage );
        m_headerBar.destroy();
        ControllerMapping.resetInput = true;
        FTouchManager.flushTouches();
    }//exit ends

}
