<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Mobcom.Default" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>MOBCOM</title>
    <link rel="stylesheet" href="Scripts/Default.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <asp:HiddenField ID="dft_thread_message" runat="server" />
                <asp:HiddenField ID="GuidPedido" runat="server" />
                <asp:HiddenField ID="VlrComandaTotal" runat="server" />
                <asp:HiddenField ID="VlrLimiteComanda" runat="server" />
                <asp:HiddenField ID="QtdAlterar" runat="server" />
                <asp:HiddenField ID="CodComandaParaRemover" runat="server" />
                <asp:HiddenField ID="dft_thread_cod_mesa_atual" runat="server" />
                <asp:HiddenField ID="dft_thread_cod_mesa_transferida" runat="server" />
                <asp:HiddenField ID="dft_thread_cod_comanda_transferida" runat="server" />

                <div id="main" runat="server">

                    <%-- Navegação por gênero, grupo e subgrupo --%>
                    <div id="dft_div_pggsp" runat="server" class="Tela">
                        <div class="Cabecalho"><span id="pggsp_lbl_codmesa" runat="server"></span></div>
                        <div id="pggsp_div_origem" runat="server"><span id="pggsp_lbl_origem" runat="server"></span></div>
                        <span id="pggsp_lbl_itens_count" runat="server"></span> <span id="pggsp_lbl_pedido_itens_count" runat="server"></span>
                        <div id="pggsp_div_container" runat="server"></div>
                        <input type="button" class="MobileMenuButton" value="VOLTAR" onclick="mostrarTela('dft_div_cppgg');" />
                    </div>

                    <%-- Observações do item --%>
                    <div id="dft_div_cpoi" runat="server" class="Tela">
                        <div class="Cabecalho">OBSERVAÇÕES</div>
                        <span id="lblObs" runat="server"></span>
                        <input type="text" id="cpoi_txt_observacao_item_temp" runat="server" style="display:none" />
                        <input type="text" id="cpoi_txt_observacao_item" runat="server" class="MobileTextBox" maxlength="100" />
                        <input type="text" id="cpoi_txt_observacao_item_personalizada" runat="server" style="display:none" />
                        <input type="text" id="cpoi_txt_observacao_item_personalizada_temp" runat="server" style="display:none" />
                        <div id="cpoi_div_observacoes" runat="server" enableviewstate="false"></div>
                        <input type="button" id="Button13" runat="server" class="MobileMenuButton" value="OK" onclick="cpoi_confirmar();" />
                    </div>

                    <%-- Produtos do cardápio --%>
                    <div id="dft_div_cppgg" runat="server" class="Tela">
                        <div class="Cabecalho"><span id="cppgg_lbl_codmesa" runat="server"></span></div>
                        <div id="cppgg_div_origem" runat="server"><span id="cppgg_lbl_origem" runat="server"></span></div>
                        <input type="text" id="cppgg_txt_pesquisa_produto" runat="server" class="MobileTextBox" placeholder="Pesquisar produto" onkeyup="cppgg_filtrar();" />
                        <input type="button" class="MobileCubeButtonMedium" value="A-Z" onclick="CarregarTecladoPesquisaByLetra();" />
                        <input type="button" class="MobileCubeButtonMedium" value="GRUPOS" onclick="pggsp_mostrar(0, 0);" />
                        <input type="button" class="MobileCubeButtonMedium" value="PEDIDO" onclick="cpil_mostrar();" />
                        <div><span id="cppgg_lbl_itens_count" runat="server"></span> <span id="cppgg_lbl_pedido_itens_count" runat="server"></span></div>
                        <input type="button" id="cppgg_btn_concluir_montagem" class="MobileMenuButton" value="CONCLUIR MONTAGEM" onclick="cppgg_concluir_montagem();" style="display:none" />
                        <div id="cppgg_div_produtos" runat="server" enableviewstate="false"></div>
                    </div>

                    <%-- Quantidade e lugar do produto --%>
                    <div id="dft_div_cppd" runat="server" class="Tela">
                        <div class="Cabecalho" id="cppd_lbl_produto"></div>
                        <label>Quantidade:</label> <input type="text" id="cppd_txt_qtde_produto" runat="server" class="MobileTextBox" value="1" />
                        <label>Lugar:</label> <input type="text" id="cppd_txt_lugar_produto" runat="server" class="MobileTextBox" value="1" />
                        <input type="button" class="MobileMenuButton" value="CONFIRMAR" onclick="cppd_confirmar(false);" />
                        <input type="button" id="cppd_btn_montar" class="MobileMenuButton" value="MONTAR FRACIONADO" onclick="cppd_confirmar(true);" />
                        <input type="button" class="MobileMenuButton" value="VOLTAR" onclick="mostrarTela('dft_div_cppgg');" />
                    </div>

                    <%-- Itens do pedido --%>
                    <div id="dft_div_cpil" runat="server" class="Tela">
                        <div class="Cabecalho"><span id="cpil_lbl_codmesa" runat="server"></span></div>
                        <div id="cpil_div_origem" runat="server"><span id="cpil_lbl_origem" runat="server"></span></div>
                        <div id="cpil_div_produtos" runat="server"></div>
                        <input type="button" class="MobileMenuButton" value="ADICIONAR PRODUTO" onclick="mostrarTela('dft_div_cppgg');" />
                        <asp:Button ID="cpil_btn_enviarpedido" runat="server" CssClass="MobileMenuButton" Text="ENVIAR PEDIDO" OnClientClick="return cpil_confirmar_envio();" OnClick="cpil_btn_enviarpedido_Click" />
                        <input type="button" class="MobileMenuButton" value="CANCELAR" onclick="mostrarTela('dft_div_cmp');" />
                    </div>

                    <%-- Alterar item do pedido --%>
                    <div id="dft_div_cpila" runat="server" class="Tela">
                        <div class="Cabecalho">ALTERAR ITEM</div>
                        <label>Quantidade:</label> <input type="text" id="cpila_txt_qtde_produto" runat="server" class="MobileTextBox" />
                        <label>Lugar:</label> <input type="text" id="cpila_txt_lugar_produto" runat="server" class="MobileTextBox" />
                        <input type="button" class="MobileMenuButton" value="CONFIRMAR" onclick="cpila_confirmar();" />
                        <input type="button" class="MobileMenuButton" value="REMOVER ITEM" onclick="cpila_remover();" />
                        <input type="button" class="MobileMenuButton" value="VOLTAR" onclick="cpil_mostrar();" />
                    </div>

                    <%-- Teclado de letras da pesquisa --%>
                    <div id="dft_div_teclado_letra" runat="server" class="Tela"></div>

                    <div id="dft_div_loading" runat="server" class="Tela">
                        <asp:Image ID="Image1" runat="server" ImageUrl="~/Images/loading.gif" AlternateText="Carregando" />
                    </div>

                    <%-- Login --%>
                    <div id="dft_div_lu" runat="server" class="Tela">
                        <div class="Cabecalho"><asp:Image ID="lu_img_mobile_vision_logo_25_25" runat="server" ImageUrl="~/Images/mobile_vision_logo_25_25.gif" /> MOBCOM <span id="lu_lbl_versao" runat="server"></span></div>
                        <label>Garçom:</label>
                        <asp:DropDownList ID="lu_cmb_vendedores" runat="server" CssClass="MobileTextBox" />
                        <label>Senha:</label>
                        <input type="password" id="lu_txt_vendedor_senha" runat="server" class="MobileTextBox" />
                        <span id="lu_lbl_origem" runat="server">Origem:</span>
                        <asp:DropDownList ID="lu_cmb_origens" runat="server" CssClass="MobileTextBox" />
                        <asp:Button ID="lu_btn_Logar" runat="server" CssClass="MobileMenuButton" Text="ENTRAR" OnClick="lu_btn_Logar_Click" />
                        <input type="button" class="MobileMenuButton" value="SOBRE" onclick="mostrarTela('dft_div_about');" />
                    </div>

                    <%-- Menu principal --%>
                    <div id="dft_div_cmp" runat="server" class="Tela">
                        <div class="Cabecalho">Garçom: <span id="cmp_lbl_garcom_nome" runat="server"></span></div>
                        <div id="cmp_div_realizar_pedido" runat="server"><asp:Button ID="cmp_btn_realizar_pedido" runat="server" CssClass="MobileMenuButton" Text="REALIZAR PEDIDO" OnClick="cmp_btn_RealizaPedido_Click" /></div>
                        <div id="cmp_div_consultar_mesa" runat="server"><asp:Button ID="cmp_btn_consultar_mesa" runat="server" CssClass="MobileMenuButton" Text="CONSULTAR MESA" OnClick="cmp_btn_ConsultaMesa_Click" /></div>
                        <div id="cmp_div_mapa_mesa" runat="server"><asp:Button ID="cmp_btn_MapaMesa" runat="server" CssClass="MobileMenuButton" Text="MAPA DE MESAS" OnClick="cmp_btn_MapaMesa_Click" /></div>
                        <div id="cmp_div_GerarSenha" runat="server"><input type="button" class="MobileMenuButton" value="GERAR SENHA" onclick="cmp_gerar_senha();" /></div>
                        <div id="cmp_div_emitir_lista" runat="server"><asp:Button ID="cmp_btn_EmitirLista" runat="server" CssClass="MobileMenuButton" Text="EMITIR CONTA" OnClick="cmp_btn_EmitirConta_Click" /></div>
                        <asp:Button ID="btnEncerrarSessao" runat="server" CssClass="MobileMenuButton" Text="ENCERRAR SESSÃO" OnClick="btnEncerrarSessao_Click" />
                        <input type="button" class="MobileMenuButton" value="SOBRE" onclick="mostrarTela('dft_div_about');" />
                    </div>

                    <%-- Teclado numérico (mesa, comanda, nº de pessoas) --%>
                    <div id="dft_div_cmc" runat="server" class="Tela">
                        <div class="Cabecalho" id="lblTitulo" runat="server"></div>
                        <span id="lblInformacao" runat="server"></span>
                        <input type="text" id="cmc_txt_codigo_mesa" runat="server" class="MobileTextBox" />
                        <input type="text" id="cmc_lbl_error_message" runat="server" readonly="readonly" style="display:none" />
                        <table class="Teclado">
                            <tr><td><input type="button" id="cmc_btn_Teclado7" runat="server" value="7" onclick="cmc_teclar('7');" /></td><td><input type="button" id="cmc_btn_Teclado8" runat="server" value="8" onclick="cmc_teclar('8');" /></td><td><input type="button" id="cmc_btn_Teclado9" runat="server" value="9" onclick="cmc_teclar('9');" /></td></tr>
                            <tr><td><input type="button" id="cmc_btn_Teclado4" runat="server" value="4" onclick="cmc_teclar('4');" /></td><td><input type="button" id="cmc_btn_Teclado5" runat="server" value="5" onclick="cmc_teclar('5');" /></td><td><input type="button" id="cmc_btn_Teclado6" runat="server" value="6" onclick="cmc_teclar('6');" /></td></tr>
                            <tr><td><input type="button" id="cmc_btn_Teclado1" runat="server" value="1" onclick="cmc_teclar('1');" /></td><td><input type="button" id="cmc_btn_Teclado2" runat="server" value="2" onclick="cmc_teclar('2');" /></td><td><input type="button" id="cmc_btn_Teclado3" runat="server" value="3" onclick="cmc_teclar('3');" /></td></tr>
                            <tr><td><input type="button" id="cmc_btn_TecladoPonto" runat="server" value="." onclick="cmc_teclar('.');" /></td><td><input type="button" id="cmc_btn_Teclado0" runat="server" value="0" onclick="cmc_teclar('0');" /></td><td><input type="button" id="cmc_btn_TecladoBackspace" runat="server" value="&larr;" onclick="cmc_teclar('');" /></td></tr>
                        </table>
                        <div id="div_tipo_impressao" runat="server">
                            <table>
                                <tr>
                                    <td id="btnIndividual" runat="server" class="MobileCubeButtonMedium" onclick="cmc_tipo_impressao('Individual');">Individual</td>
                                    <td id="btnConsolidada" runat="server" class="MobileCubeButtonMedium" onclick="cmc_tipo_impressao('Consolidada');">Consolidada</td>
                                    <td id="btnDetalhada" runat="server" class="MobileCubeButtonMedium" onclick="cmc_tipo_impressao('Detalhada');">Detalhada</td>
                                </tr>
                            </table>
                        </div>
                        <asp:Button ID="cmc_btn_consultar_mesa" runat="server" CssClass="MobileMenuButton" Text="OK" OnClientClick="cmc_ok();" OnClick="cmc_btn_consultar_mesa_Click" />
                        <input type="text" id="PreviousPage" runat="server" style="display:none" />
                        <input type="button" class="MobileMenuButton" value="VOLTAR" onclick="mostrarTela('dft_div_cmp');" />
                    </div>

                    <%-- Mapa de mesas --%>
                    <div id="dft_div_cmms" runat="server" class="Tela">
                        <div class="Cabecalho">MAPA DE MESAS</div>
                        <input type="button" id="cms_btn_mapa_mesa_todos_status" runat="server" class="MobileCubeButtonMedium" value="Todas" onclick="cms_mostrar_mapa('todos_status');" />
                        <input type="button" id="cms_btn_mapa_mesa_disponivel" runat="server" class="MobileCubeButtonMedium" value="Livres" onclick="cms_mostrar_mapa('disponivel');" />
                        <input type="button" id="cms_btn_mapa_mesa_ocupada" runat="server" class="MobileCubeButtonMedium" value="Em uso" onclick="cms_mostrar_mapa('ocupada');" />
                        <input type="button" id="cms_btn_mapa_mesa_cobranca" runat="server" class="MobileCubeButtonMedium" value="Cobrança" onclick="cms_mostrar_mapa('cobranca');" />
                        <input type="button" id="cms_btn_mapa_mesa_ociosa" runat="server" class="MobileCubeButtonMedium" value="Ociosas" onclick="cms_mostrar_mapa('ociosa');" />
                        <div id="dft_div_cms" runat="server">
                            <div class="MapaMesa" id="cms_mapa_disponivel"><asp:Label ID="cms_qtde_mesa_disponivel" runat="server" /><div id="cms_div_mapa_mesa_disponivel" runat="server" enableviewstate="false"></div></div>
                            <div class="MapaMesa" id="cms_mapa_ocupada"><asp:Label ID="cms_qtde_mesa_ocupada" runat="server" /><div id="cms_div_mapa_mesa_ocupada" runat="server" enableviewstate="false"></div></div>
                            <div class="MapaMesa" id="cms_mapa_ociosa"><asp:Label ID="cms_qtde_mesa_ociosa" runat="server" /><div id="cms_div_mapa_mesa_ociosa" runat="server" enableviewstate="false"></div></div>
                            <div class="MapaMesa" id="cms_mapa_cobranca"><asp:Label ID="cms_qtde_mesa_cobranca" runat="server" /><div id="cms_div_mapa_mesa_cobranca" runat="server" enableviewstate="false"></div></div>
                            <div class="MapaMesa" id="cms_mapa_todos_status"><asp:Label ID="cms_qtde_mesa_todos_status" runat="server" /><div id="cms_div_mapa_mesa_todos_status" runat="server" enableviewstate="false"></div></div>
                        </div>
                        <input type="button" class="MobileMenuButton" value="VOLTAR" onclick="mostrarTela('dft_div_cmp');" />
                    </div>

                    <%-- Consulta da mesa --%>
                    <div id="dft_div_cim" runat="server" class="Tela">
                        <div class="Cabecalho"><asp:Label ID="NumeroMesa" runat="server" /> <asp:Label ID="QtdeItens" runat="server" /></div>
                        <asp:Label ID="lblSubTotal" runat="server" /> <asp:Label ID="lblDesc" runat="server" /> <asp:Label ID="lblCouvert" runat="server" />
                        <asp:Label ID="lblConsumacao" runat="server" /> <asp:Label ID="lblValorTotal" runat="server" /> <asp:Label ID="lblSenha" runat="server" />
                        <div id="DivOrigem" runat="server"><span id="Origem" runat="server"></span></div>
                        <div id="cpil_div_ordem" runat="server">
                            <asp:Label ID="Label6" runat="server" Text="Ordenar por:" />
                            <asp:Button ID="btnProduto" runat="server" Text="Produto" OnClick="btnProduto_Click" />
                            <asp:Button ID="btnHora" runat="server" Text="Hora" OnClick="btnHora_Click" />
                            <input type="button" value="Itens" onclick="cim_mostrar_container('ContainerItens');" />
                            <input type="button" value="Auxiliares" onclick="cim_mostrar_container('ContainerItensAuxiliares');" />
                        </div>
                        <div id="ContainerItens" runat="server" enableviewstate="false"></div>
                        <div id="ContainerItensAuxiliares" runat="server" enableviewstate="false"></div>
                        <input type="button" class="MobileMenuButton" value="VOLTAR" onclick="mostrarTela('dft_div_cmp');" />
                    </div>

                    <%-- Senha da mesa e comandas vinculadas --%>
                    <div id="dft_div_gerar_senha" runat="server" class="Tela">
                        <div class="Cabecalho">GERAR SENHA</div>
                        <asp:Button ID="btnMesaComanda" runat="server" CssClass="MobileMenuButton" OnClientClick="return false;" />
                        <asp:Button ID="btnSenhaMesaComanda" runat="server" CssClass="MobileMenuButton" OnClientClick="return false;" />
                        <asp:Button ID="cmm_btn_GerarSenhaMesa" runat="server" CssClass="MobileMenuButton" Text="GERAR NOVA SENHA" OnClick="cmm_btn_GerarSenha_Click" />
                        <input type="button" class="MobileMenuButton" value="VINCULAR COMANDA" onclick="cmm_vincular_comanda();" />
                        <div id="cms_div_comadas_vinculadas_mesa" runat="server" enableviewstate="false"></div>
                        <asp:Button ID="cmm_btn_RemoverMesaDaComanda" runat="server" Text="REMOVER" OnClick="cmm_btn_RemoverMesaDaComanda_Click" style="display:none" />
                        <asp:Button ID="cmm_btn_CarregarComandasLigadasMesa" runat="server" Text="CARREGAR" OnClick="cmm_btn_CarregarComandasLigadasMesa_Click" style="display:none" />
                        <input type="button" class="MobileMenuButton" value="VOLTAR" onclick="mostrarTela('dft_div_cmp');" />
                    </div>

                    <%-- Emitir conta --%>
                    <div id="dft_div_cel" runat="server" class="Tela">
                        <div class="Cabecalho">EMITIR CONTA</div>
                        <label>Impressora:</label>
                        <asp:DropDownList ID="cel_ddp_impressora_remota" runat="server" CssClass="MobileTextBox" />
                        <asp:Button ID="cel_btn_emitir_lista" runat="server" CssClass="MobileMenuButton" Text="EMITIR" OnClick="cel_btn_emitir_lista_Click" />
                        <input type="button" class="MobileMenuButton" value="VOLTAR" onclick="mostrarTela('dft_div_cmp');" />
                    </div>

                    <%-- Sobre --%>
                    <div id="dft_div_about" runat="server" class="Tela">
                        <asp:Image ID="Image15" runat="server" ImageUrl="~/Images/logo_mobcom.gif" />
                        <div>Aplicativo: <span id="about_AssemblyTitle" runat="server"></span></div>
                        <div>Descrição: <span id="about_AssemblyDescription" runat="server"></span></div>
                        <div>Empresa: <span id="about_AssemblyCompany" runat="server"></span></div>
                        <div>Versão: <span id="about_version" runat="server"></span></div>
                        <div>Contato: <span id="about_contato" runat="server"></span></div>
                        <div><span id="about_AssemblyCopyright" runat="server"></span></div>
                        <asp:Image ID="Image16" runat="server" ImageUrl="~/Images/mobile_vision_logo_25_25.gif" />
                        <asp:Image ID="Image17" runat="server" ImageUrl="~/Images/mobile_vision_logo_25_25.gif" />
                        <input type="button" class="MobileMenuButton" value="VOLTAR" onclick="mostrarTela(document.getElementById('client_session_page').value);" />
                    </div>

                    <%-- Erro --%>
                    <div id="dft_div_aer" runat="server" class="Tela">
                        <div class="Cabecalho" id="aer_lbl_titulo_falha" runat="server">FALHA</div>
                        <asp:Image ID="Image13" runat="server" ImageUrl="~/Images/erro.gif" />
                        <span id="aer_lbl_message" runat="server"></span>
                        <span id="Label3" runat="server">Verifique a conexão com o banco de dados.</span>
                        <span id="Label4" runat="server">Toque em voltar para tentar novamente.</span>
                        <asp:Button ID="aer_btn_retroceder" runat="server" CssClass="MobileMenuButton" Text="VOLTAR" OnClick="aer_btn_retroceder_Click" />
                    </div>
                </div>

                <%-- Pacote de dados e estado da sessão no cliente --%>
                <div id="dft_pct_dados" runat="server" style="display:none">
                    <input type="text" id="dft_pct_cdprodutos" runat="server" />
                    <input type="text" id="dft_pct_cdgeneros" runat="server" />
                    <input type="text" id="dft_pct_cdgrupos" runat="server" />
                    <input type="text" id="dft_pct_cdsubgrupos" runat="server" />
                    <input type="text" id="dft_pct_cdimp_remota" runat="server" />
                    <input type="text" id="dft_pct_cdobsprod_grupo" runat="server" />
                    <input type="text" id="dft_pct_cdobservacaoprod" runat="server" />
                    <input type="text" id="dft_pct_cdvendedores" runat="server" />
                    <input type="text" id="client_session_asking_nrpessoa" runat="server" />
                    <input type="text" id="client_session_page" runat="server" />
                    <input type="text" id="client_session_next_page" runat="server" />
                    <input type="text" id="client_session_teclado_next_page" runat="server" />
                    <input type="text" id="client_session_nr_pessoas" runat="server" />
                    <input type="text" id="client_session_tipo_impressao" runat="server" />
                    <input type="text" id="client_session_campo_ordenacao" runat="server" />
                    <input type="text" id="client_session_tipo_ordenacao" runat="server" />
                    <input type="text" id="client_session_container_visible" runat="server" />
                    <input type="text" id="client_session_exibe_preco_venda" runat="server" />
                    <input type="text" id="client_session_vende_preco_web" runat="server" />
                    <input type="text" id="cppgg_var_List_itensProds" runat="server" />
                    <input type="text" id="cppgg_var_List_ListaGrupos" runat="server" />
                    <input type="text" id="cppgg_var_List_ListaSubGrupos" runat="server" />
                    <input type="text" id="cppgg_var_scrolltoletter" runat="server" />
                    <input type="text" id="cppgg_var_int_grupo" runat="server" />
                    <input type="text" id="cppgg_var_int_genero" runat="server" />
                    <input type="text" id="cppgg_var_int_subgrupo" runat="server" />
                    <input type="text" id="cppgg_var_bool_montando" runat="server" />
                    <input type="text" id="cppgg_var_int_idxMontagem" runat="server" />
                    <input type="text" id="cppgg_var_int_numeroiteracaomontagem" runat="server" />
                    <input type="text" id="cppgg_var_status_form" runat="server" />
                    <input type="text" id="cppgg_var_int_nrMontagens" runat="server" />
                    <input type="text" id="cpoi_var_str_observacao" runat="server" />
                    <input type="text" id="cppgg_var_lst_letras_adicionadas" runat="server" />
                    <input type="text" id="cppgg_var_pedido_lista_item" runat="server" />
                    <input type="text" id="cpoi_var_lst_observacao_ids" runat="server" />
                    <input type="text" id="cppgg_var_bool_pesquisa_pedido" runat="server" />
                    <input type="text" id="cpppgg_var_lst_letra_ids" runat="server" />
                    <input type="text" id="cppd_var_bool_prodpermfrac" runat="server" />
                    <input type="text" id="cppgg_var_str_qtdemontagemitem" runat="server" />
                    <input type="text" id="cppgg_var_int_codgen" runat="server" />
                    <input type="text" id="cppgg_var_int_codgrp" runat="server" />
                    <input type="text" id="cppgg_var_bool_monta_lista_produto" runat="server" />
                </div>
                <asp:Label ID="formLastPosition" runat="server" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
    <script src="Scripts/Default.js"></script>
</body>
</html>
